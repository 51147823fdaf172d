/*
 * Unit tests for inventories, item lookup, use counts, recipe costs, stats, buffs, mouse look,
 * animation parameters and a UI slider, run on the Engine test host. Helpers build each component
 * on an inactive object, fill its private fields by reflection and then activate it, so the
 * component's own setup sees those values. Game mode values are static: GameMode sets them and
 * Dispose clears them. Item registers assets and drops ItemManager's cache. Numbers in the asserts
 * are worked out from the stack sizes, maximums and start values these helpers set.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Engine;

// Player, inventory, items, stats and buffs.
public class ItemsPlayerTests : System.IDisposable
{

	// Item assets as Resources "IItems" holds them; ItemManager's cache is dropped so it loads these.
	static Item_Base Item(string name, int index, int stackSize = 20, int maxUses = 1)
	{
		Item_Base item = ScriptableObject.CreateInstance<Item_Base>();
		item.UniqueName = name;
		item.UniqueIndex = index;
		item.MaxUses = maxUses;
		// An item is stackable only when its stack size is above 1.
		item.settings_Inventory.Stackable = stackSize > 1;
		item.settings_Inventory.StackSize = stackSize;
		Host.RegisterAsset("IItems/" + name, item);
		Set(typeof(ItemManager), "allAvailableItems", null);
		return item;
	}

	// A grid with the given number of slots, each with its count label.
	static T Grid<T>(int slots) where T : Inventory
	{
		GameObject root = new GameObject("Inventory");
		root.SetActive(false);
		// The slots are children of the still-inactive root, so the inventory component finds all
		// of them when the root is activated.
		for (int i = 0; i < slots; i++)
		{
			GameObject go = new GameObject("Slot" + i);
			go.transform.SetParent(root.transform);
			go.AddComponent<Slot>().textComponent = go.AddComponent<Text>();
		}
		T inventory = root.AddComponent<T>();
		root.SetActive(true);
		return inventory;
	}

	static void GameMode(float thirstRate = 1f)
	{
		SO_GameModeValue mode = ScriptableObject.CreateInstance<SO_GameModeValue>();
		mode.nourishmentVariables.thirstDecrementRateMultiplier = thirstRate;
		Set(typeof(GameModeValueManager), "isSetup", true);
		// The same mode is stored twice in the list of game modes and is also set as the current
		// difficulty.
		Set(typeof(GameModeValueManager), "gameModeValues", new[] { mode, mode });
		Set(typeof(GameModeValueManager), "currentDifficulty", mode);
		// God mode is off, so stats drain and take damage.
		Cheat.UseGodMode = false;
	}

	// Leaves the game mode unset again for the tests that follow.
	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
	}

	static T Stat<T>(GameObject go, float max, float start) where T : Stat
	{
		// Remembers whether the object was active, so it can be restored afterwards.
		bool active = go.activeSelf;
		go.SetActive(false);
		T stat = go.AddComponent<T>();
		// maxValue and startValue are set while the object is inactive, so they are in place
		// before the stat's enable-time setup.
		Set(stat, "maxValue", max);
		Set(stat, "startValue", start);
		go.SetActive(active);
		return stat;
	}

	static Stat_Bonus_Consumable Nourishment(GameObject parent, float start, float bonus)
	{
		GameObject go = new GameObject("Nourishment");
		go.SetActive(false);
		go.transform.SetParent(parent.transform);
		Stat_Bonus_Consumable stat = go.AddComponent<Stat_Bonus_Consumable>();
		stat.Normal = Stat<Stat_Consumable>(go, 100f, start);
		// Normal nourishment has a maximum of 100; the bonus has a maximum of 50.
		stat.Bonus = Stat<Stat_Consumable>(go, 50f, bonus);
		// Cooked food yields fully when starving, half when full.
		YieldManipulator cooked = new YieldManipulator();
		Set(cooked, "curve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f)));
		Set(stat.Normal, "cookedManipulator", cooked);
		go.SetActive(true);
		return stat;
	}

	// The local player's stats as the player prefab holds them; the player object itself stays
	// inactive, so only the stats run.
	static PlayerStats LocalPlayerStats()
	{
		GameObject player = new GameObject("Player");
		player.SetActive(false);
		Network_Player network = player.AddComponent<Network_Player>();
		PlayerStats stats = player.AddComponent<PlayerStats>();
		// The player network and its stats are linked both ways.
		Set(network, "isLocalPlayer", true);
		Set(network, "stats", stats);
		Set(stats, "playerNetwork", network);
		Set(stats, "eventEmitter_Damaged", player.AddComponent<FMODUnity.StudioEventEmitter>());
		GameObject statObjects = new GameObject("Stats");
		// Hunger and thirst start at 50 of 100 with no bonus. Health is full at 100, bonus health
		// is 0 of 50, and oxygen is 40 of 100.
		stats.stat_hunger = Nourishment(statObjects, 50f, 0f);
		stats.stat_thirst = Nourishment(statObjects, 50f, 0f);
		stats.stat_health = Stat<Stat_Health>(statObjects, 100f, 100f);
		stats.stat_BonusHealth = Stat<Stat_Health>(statObjects, 50f, 0f);
		stats.stat_oxygen = Stat<Stat_Oxygen>(statObjects, 100f, 40f);
		return stats;
	}

	static PointerEventData Click(PointerEventData.InputButton button)
	{
		// Pointer data with only a button set and no event system.
		return new PointerEventData(null) { button = button };
	}

	[Fact]
	public void AddItemStacksFirstFillsEmptySlotsAndRemovesAcrossStacks()
	{
		Engine.Fresh();
		Item("Plank", 1, stackSize: 5);
		Item("Hammer", 2, stackSize: 1);
		Inventory inventory = Grid<Inventory>(4);

		// With a stack size of 5, 7 planks fill slot 0 and put 2 in slot 1.
		Assert.Equal(0, inventory.AddItem("Plank", 7));
		// 4 more: 3 top up slot 1 to 5, and 1 goes into slot 2, giving 5, 5, 1.
		Assert.Equal(0, inventory.AddItem("Plank", 4));
		Assert.Equal(new[] { 5, 5, 1 }, new[] { inventory.GetSlot(0).itemInstance.Amount, inventory.GetSlot(1).itemInstance.Amount, inventory.GetSlot(2).itemInstance.Amount });
		// Only slot 3 is empty, and a hammer stacks to 1, so 1 of the 2 is left over.
		Assert.Equal(1, inventory.AddItem("Hammer", 2));
		// Slot 2 can take 4 more (1 → 5), so 3 of 7 are returned.
		Assert.Equal(3, inventory.AddItem("Plank", 7));
		// An unknown name adds nothing and returns the whole amount.
		Assert.Equal(7, inventory.AddItem("Nothing", 7));

		// Removing 7 empties slot 0 (5) and takes 2 from slot 1, leaving 3 there and 8 in all.
		inventory.RemoveItem("Plank", 7);
		Assert.True(inventory.GetSlot(0).IsEmpty);
		Assert.Equal(3, inventory.GetSlot(1).itemInstance.Amount);
		Assert.Equal(8, inventory.GetItemCount("Plank"));
		Assert.Equal("3", inventory.GetSlot(1).textComponent.text);
	}

	[Fact]
	public void PointerDragMovesHalvesStacksSwapsAndLockedSlotIgnoresPress()
	{
		Engine.Fresh();
		Item("Plank", 1, stackSize: 10);
		Item("Rope", 2);
		Inventory inventory = Grid<Inventory>(4);
		Slot[] s = inventory.allSlots.ToArray();
		s[0].SetItem(ItemManager.GetItemByName("Plank"), 6);
		s[1].SetItem(ItemManager.GetItemByName("Rope"), 1);

		// Right button takes half onto the hovered empty slot.
		s[0].OnPointerDown(Click(PointerEventData.InputButton.Right));
		s[2].OnPointerEnter(null);
		// Right button on an empty target moves half: 6 → 3 and 3.
		s[2].OnPointerUp(Click(PointerEventData.InputButton.Right));
		Assert.Equal(3, s[0].itemInstance.Amount);
		Assert.Equal(3, s[2].itemInstance.Amount);

		// Left button stacks the whole stack onto the same item.
		s[0].OnPointerDown(Click(PointerEventData.InputButton.Left));
		// Slot 2 is still the hovered slot, so releasing there with no pointer data merges all 3
		// back: 6.
		s[2].OnPointerUp(null);
		Assert.True(s[0].IsEmpty);
		Assert.Equal(6, s[2].itemInstance.Amount);

		// Different items switch places.
		s[1].OnPointerDown(null);
		// Plank and rope are different items, so they swap slots.
		s[2].OnPointerUp(null);
		Assert.Equal("Plank", s[1].itemInstance.UniqueName);
		Assert.Equal("Rope", s[2].itemInstance.UniqueName);

		// A locked slot ignores the press, so the drag to slot 3 moves nothing.
		s[1].locked = true;
		s[1].OnPointerDown(null);
		s[3].OnPointerEnter(null);
		s[3].OnPointerUp(null);
		Assert.True(s[3].IsEmpty);
	}

	[Fact]
	public void UsesSpendWithinAnItemThenTakeOneOffTheStackAndLastGivesTheFollowUpItem()
	{
		Engine.Fresh();
		Item_Base cup = Item("Cup", 1, stackSize: 1);
		Item_Base water = Item("Water", 2, stackSize: 5, maxUses: 2);
		water.settings_consumeable.ItemAfterUse = new Cost(cup, 1);
		Inventory inventory = Grid<Inventory>(2);
		Slot slot = inventory.GetSlot(0);
		// One water holding 2 uses, out of a maximum of 2.
		slot.SetItem(new ItemInstance(water, 1, 2));

		slot.IncrementUses(-1);
		Assert.Equal(1, slot.itemInstance.Uses);
		slot.SetUses(2);
		Assert.Equal(2, slot.itemInstance.Uses);
		// Uses are capped at MaxUses, so 2 + 1 stays 2.
		slot.IncrementUses(1);
		Assert.Equal(2, slot.itemInstance.Uses);
		Assert.Equal(2, slot.GetCurrentTotalUses());

		// Spending both uses uses up the water, and its follow-up item, a cup, takes the slot.
		inventory.RemoveItemUses("Water", 2);
		Assert.Equal("Cup", slot.itemInstance.UniqueName);
		slot.SetItem(new ItemInstance(water, 1, 1));
		// With the second argument false, using up the last use leaves the slot empty instead of
		// holding a cup.
		slot.IncrementUses(-1, false);
		Assert.True(slot.IsEmpty);
	}

	[Fact]
	public void RecipeCostIsPaidFromTheMainItemThenTheAlternativesAndGivesBackContainers()
	{
		Engine.Fresh();
		Item_Base plank = Item("Plank", 1);
		Item_Base scrap = Item("Scrap", 2);
		Item_Base cup = Item("Cup", 3, stackSize: 1);
		Item_Base water = Item("Water", 4, stackSize: 1);
		water.settings_consumeable.ItemAfterUse = new Cost(cup, 1);
		Inventory inventory = Grid<Inventory>(5);
		inventory.AddItem("Plank", 2);
		inventory.AddItem("Scrap", 5);
		inventory.AddItem("Water", 1);
		CostMultiple wood = new CostMultiple { items = new[] { plank, scrap }, amount = 4 };
		CostMultiple drink = new CostMultiple { items = new[] { water }, amount = 1 };
		// Planks and scrap both count toward the cost: 2 + 5 = 7 ≥ 4.
		Assert.True(wood.HasEnoughInInventory(inventory));

		// The cost of 4 takes the 2 planks first and then 2 scrap, leaving 3. The water is removed
		// and gives back its cup.
		inventory.RemoveCostMultiple(new[] { wood, drink });
		Assert.Equal(0, inventory.GetItemCount(plank));
		Assert.Equal(3, inventory.GetItemCount(scrap));
		Assert.Equal(0, inventory.GetItemCount(water));
		Assert.Equal(1, inventory.GetItemCount(cup));
		// Only 3 scrap are left, which is fewer than the 4 needed.
		Assert.False(wood.HasEnoughInInventory(inventory));
	}

	[Fact]
	public void TrashCanEmptiesEverySlot()
	{
		Engine.Fresh();
		Item("Plank", 1);
		Inventory_Trashcan trash = Grid<Inventory_Trashcan>(3);
		// 30 planks fill 20 in one slot and 10 in the next.
		trash.AddItem("Plank", 30);
		trash.Button_EmptyTrash();
		Assert.Equal(0, trash.GetItemCount("Plank"));
		Assert.Equal(0f, trash.GetNormalizedFullAmount());
	}

	[Fact]
	public void ItemDatabaseFindsItemsAndInstancesKeepTheirOwnSettings()
	{
		Engine.Fresh();
		Item_Base plank = Item("Plank", 7, maxUses: 4);
		Item("Plastic", 8);
		// Builds the lookup tables from the registered assets.
		ItemManager.Initialize();
		Assert.Same(plank, ItemManager.GetItemByIndex(7));
		Assert.Equal("Plastic", ItemManager.UniqueIndexToName(8));
		Assert.Equal(7, ItemManager.UniqueNameToIndex("Plank"));
		Assert.Equal(-1, ItemManager.UniqueNameToIndex("Nail"));
		// Name lookup matches on part of a name, so "lan" finds "Plank".
		Assert.Same(plank, ItemManager.GetItemByNameContains("lan"));
		Assert.Null(ItemManager.GetItemByIndex(-1));

		ItemInstance instance = new ItemInstance(plank, 3, 1);
		// The clone's inventory settings are separate, so renaming the copy leaves the original's
		// name null.
		ItemInstance copy = instance.Clone();
		copy.settings_Inventory.DisplayName = "Other";
		copy.SetUsesToMax();
		Assert.Null(instance.settings_Inventory.DisplayName);
		// Uses at the maximum of 4 × an amount of 3 = 12 uses in the stack.
		Assert.Equal(12, copy.UsesInStack);
		// The original has 1 of 4 uses, which is 0.25.
		Assert.Equal(0.25f, instance.NormalizedUses);
	}

	[Fact]
	public void HungerDrainsEachFrameAndAMealRaisesItOverTheConsumeTime()
	{
		Engine.Fresh();
		// The game mode's rate multiplier is 2.
		GameMode(thirstRate: 2f);
		Stat_Consumable hunger = Stat<Stat_Consumable>(new GameObject("Hunger"), 100f, 50f);
		Host.RunFrames(50);
		// Over 50 frames hunger drains 0.11 × the multiplier 2 = 0.22.
		Assert.Equal(50f - 0.11f * 2f, hunger.Value, 3);

		hunger.Consume(20f);
		// The target is set straight away: 49.78 + 20 = 69.78.
		Assert.Equal(69.78f, hunger.statTarget.Value, 3);
		Host.RunFrames(500);
		// Five hundred frames is half of the consume time, so the value is halfway, at 59.78.
		Assert.Equal(59.78f, hunger.Value, 2);
		Host.RunFrames(501);
		Assert.Equal(69.78f, hunger.Value, 3);
		// After 1001 frames the value has reached the target and consuming has ended.
		Assert.False(hunger.Consuming);
		// A negative amount comes off immediately: 69.78 − 10.
		hunger.Consume(-10f);
		Assert.Equal(59.78f, hunger.Value, 3);
	}

	[Fact]
	public void BonusNourishmentIsSpentFirstAndTheRestComesOffTheNormalValue()
	{
		Engine.Fresh();
		GameMode();
		Stat_Bonus_Consumable hunger = Nourishment(new GameObject("Player"), 50f, 5f);
		// The bonus pays first: 5 − 3 = 2, and normal stays 50.
		hunger.RemoveValue(3f);
		Assert.Equal(2f, hunger.Bonus.Value, 3);
		Assert.Equal(50f, hunger.Normal.Value, 3);
		// 2 of the 8 empty the bonus, and the other 6 come off normal: 50 − 6 = 44.
		hunger.RemoveValue(8f);
		Assert.Equal(0f, hunger.Bonus.Value, 3);
		Assert.Equal(44f, hunger.Normal.Value, 3);
	}

	[Fact]
	public void EatingRaisesHungerThirstAndOxygenAndBonusHealthTakesDamageFirst()
	{
		Engine.Fresh();
		GameMode();
		PlayerStats stats = LocalPlayerStats();
		Item_Base fish = Item("CookedFish", 1);
		fish.settings_consumeable.HungerYield = 20f;
		fish.settings_consumeable.ThirstYield = -5f;
		fish.settings_consumeable.OxygenYield = 30f;
		stats.Consume(fish);
		// At a hunger of 50 of 100, the cooked curve from Nourishment gives 0.75, so the yield of
		// 20 becomes 15 and the target is 65. A negative thirst yield lowers 50 to 45 straight
		// away; oxygen goes 40 + 30 = 70.
		Assert.Equal(65f, stats.stat_hunger.Normal.statTarget.Value, 3);
		Assert.Equal(45f, stats.stat_thirst.Normal.Value, 3);
		Assert.Equal(70f, stats.stat_oxygen.Value, 3);

		stats.stat_BonusHealth.Value = 10f;
		// Both the value and its target are set, so the bonus health does not move toward the old
		// target of 0.
		stats.stat_BonusHealth.statTarget.Value = 10f;
		// Bonus health absorbs the first 10 of the 25, and health loses the other 15: 100 → 85.
		stats.Damage(25f, Vector3.zero, Vector3.up, EntityType.None);
		Assert.Equal(0f, stats.stat_BonusHealth.Value, 3);
		Assert.Equal(85f, stats.stat_health.Value, 3);
	}

	[Fact]
	public void BuffOfTheSameTypeRefreshesInsteadOfStackingAndEndsOnRemove()
	{
		Engine.Fresh();
		GameMode();
		GameObject enemy = new GameObject("Enemy");
		enemy.SetActive(false);
		Network_Entity entity = enemy.AddComponent<Network_Entity>();
		entity.stat_health = Stat<Stat_Health>(enemy, 100f, 100f);
		BuffManager manager = enemy.AddComponent<BuffManager>();
		entity.buffManager = manager;
		Set(manager, "entity", entity);
		enemy.SetActive(true);
		SO_Buff slow = ScriptableObject.CreateInstance<SO_Buff>();
		slow.BuffType = BuffType.Movement_Ground;
		slow.BuffDuration = 1f;

		Buff buff = manager.AddBuff(slow);
		// Twenty-five frames is half of the 1 s duration.
		Host.RunFrames(25);
		// Adding the same buff type returns null and restarts the existing buff's timer instead of
		// adding a second one.
		Assert.Null(manager.AddBuff(slow));
		Assert.Single(manager.buffs);
		Assert.True(buff.NormalizedTimer < 0.1f);
		// A full second has now passed since the first add, and the buff is only still there
		// because of the refresh.
		Host.RunFrames(25);
		Assert.Single(manager.buffs);

		manager.RemoveBuffDuration(BuffType.Movement_Ground);
		// Removal takes effect on the next frame.
		Host.RunFrames(1);
		Assert.Empty(manager.buffs);
	}

	[Fact]
	public void MouseLookTurnsFromTheMouseAndSetTargetsUseTheirOwnAxisAndLimits()
	{
		Engine.Fresh();
		CanvasHelper.ActiveMenu = MenuType.None;
		MouseLook yaw = new GameObject("Body").AddComponent<MouseLook>();
		yaw.axes = MouseLook.RotationAxes.MouseX;
		// A lerp speed of 0 lets the tests read the rotation without smoothing.
		yaw.lerpSpeed = 0f;
		Host.SetAxis("Mouse X", 5f);
		Host.RunFrames(2);
		// Mouse X of 5 for two frames gives 10 degrees of yaw.
		Assert.Equal(10f, yaw.transform.eulerAngles.y, 2);

		// The X target turns only the yaw axis and leaves the pitch at 0.
		yaw.SetTargetRotX(30f, true);
		Assert.Equal(30f, yaw.transform.eulerAngles.y, 2);
		Assert.Equal(0f, yaw.transform.eulerAngles.x, 2);

		MouseLook pitch = new GameObject("Camera").AddComponent<MouseLook>();
		pitch.axes = MouseLook.RotationAxes.MouseY;
		pitch.SetTargetRotY(80f, true);
		// A pitch target of 80 is clamped to 60.
		Assert.Equal(60f, pitch.rotY, 2);
		Assert.Equal(60f, pitch.transform.eulerAngles.x, 2);
	}

	[Fact]
	public void AnimationNamesSetTheItemIndexTriggersAndFullBodyIndex()
	{
		Engine.Fresh();
		GameObject go = new GameObject("Animator");
		go.SetActive(false);
		PlayerAnimator animator = go.AddComponent<PlayerAnimator>();
		animator.anim = go.AddComponent<Animator>();
		go.SetActive(true);
		// The number in the animation's name becomes the ItemID integer: 33.
		animator.SetAnimation(PlayerAnimation.Index_33_Firework);
		// The trigger is recorded for sending over the network, and the Triggering flag is set.
		animator.SetAnimation(PlayerAnimation.Trigger_ItemHitTrigger, true);
		animator.SetAnimation(PlayerFullBodyAnimation.UsingInstrument_3);
		Assert.Equal(33, animator.anim.GetInteger("ItemID"));
		Assert.Equal(new[] { "ItemHitTrigger" }, animator.networkAnimTriggers.ToArray());
		Assert.True(animator.anim.GetBool("Triggering"));
		// The full-body animation's number becomes FullBodyIndex: 3.
		Assert.Equal(3, animator.anim.GetInteger("FullBodyIndex"));
	}

	[Fact]
	public void SliderShowsItsValueAndTextOnlyWhenChanged()
	{
		Engine.Fresh();
		GameObject go = new GameObject("Health");
		go.SetActive(false);
		UISlider slider = go.AddComponent<UISlider>();
		Slider bar = go.AddComponent<Slider>();
		Text text = go.AddComponent<Text>();
		Set(slider, "sliderComponent", bar);
		Set(slider, "sliderTextComponent", text);
		go.SetActive(true);
		slider.SetValue(0.4f, "40");
		Assert.Equal(0.4f, slider.Value, 3);
		Assert.Equal("40", text.text);
		// Same value as before, so the text stays "40".
		slider.SetValue(0.4f, "other");
		Assert.Equal("40", text.text);
	}
}
