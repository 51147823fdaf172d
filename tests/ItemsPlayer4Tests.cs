/*
 * Tests player stats and item effects in a hosted session: buffs and bonus health, oxygen
 * underwater and with an air bottle, the respawn penalty, notifications, outfits, mystery loot,
 * seats, paint cost, fireworks and the backpack. Item is shared with ItemsPlayer3Tests through a
 * static import; it creates an Item_Base, registers it under an "IItems/" asset path and clears
 * ItemManager's allAvailableItems. HostPlayer here skips the Steam id and static network wiring
 * done in ItemsPlayer3Tests, and Dispose also resets the played time.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using UltimateWater;
using Xunit;
using static Engine;

// Buff items, hazmat suit, air bottle, backpack, oxygen, penalties, outfits, mystery loot, seats,
// paint cost, fireworks, notifications, an invulnerable player's bonus health and a drink used up from a stack.
public class ItemsPlayer4Tests : System.IDisposable
{
	/// <summary>
	/// Stackable follows from stackSize: the default of 1 gives a non-stackable item, and any
	/// larger value a stack of that size. The tests later look items up by name through
	/// ItemManager.GetItemByName.
	/// </summary>
	internal static Item_Base Item(string name, int index, int stackSize = 1, int maxUses = 1)
	{
		Item_Base item = ScriptableObject.CreateInstance<Item_Base>();
		item.UniqueName = name;
		item.UniqueIndex = index;
		item.MaxUses = maxUses;
		item.settings_Inventory.Stackable = stackSize > 1;
		item.settings_Inventory.StackSize = stackSize;
		Host.RegisterAsset("IItems/" + name, item);
		Set(typeof(ItemManager), "allAvailableItems", null);
		return item;
	}

	/// <summary>
	/// The same start as ItemsPlayer3Tests.HostPlayer, without the Steam id, the remote-user entry
	/// or the static network fields.
	/// </summary>
	static Network_Player HostPlayer()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		return ItemsPlayer2Tests.LocalPlayer();
	}

	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
		PlayerItemManager.IsBusy = false;
		// The mystery package test sets TimePlayed, so it is put back to 0 after every test.
		GameManager.TimePlayed = 0f;
	}

	static SO_Buff Buff(BuffType type)
	{
		SO_Buff buff = ScriptableObject.CreateInstance<SO_Buff>();
		buff.BuffType = type;
		// Every buff made here lasts 10.
		buff.BuffDuration = 10f;
		return buff;
	}

	// The HUD's buff icon row, with its timer prefab.
	static void BuffDisplayer()
	{
		// The timer prefab is inactive, and each of its three image fields is filled with a child
		// Image named after that field.
		GameObject prefab = new GameObject("BuffTimer");
		prefab.SetActive(false);
		BuffDisplayObject timer = prefab.AddComponent<BuffDisplayObject>();
		foreach (string image in new[] { "maskRadialImage", "radialImage", "centerImage" })
		{
			GameObject go = new GameObject(image);
			go.transform.SetParent(prefab.transform, false);
			Set(timer, image, go.AddComponent<Image>());
		}
		GameObject displayer = new GameObject("BuffDisplayer");
		displayer.SetActive(false);
		BuffDisplayer buffDisplayer = displayer.AddComponent<BuffDisplayer>();
		Set(buffDisplayer, "timerPrefab", timer);
		Set(buffDisplayer, "timerParent", displayer.transform);
		displayer.SetActive(true);
	}

	[Fact]
	public void InvulnerablePlayerKeepsBonusHealth()
	{
		Network_Player player = HostPlayer();
		PlayerStats stats = player.Stats;
		// An emitter is supplied for the private eventEmitter_Damaged field before Damage is
		// called.
		Set(stats, "eventEmitter_Damaged", player.gameObject.AddComponent<FMODUnity.StudioEventEmitter>());
		// Bonus health and its target are both 10; 20 damage under an invulnerability buff should
		// leave bonus health at 10 and health at 100.
		stats.stat_BonusHealth.Value = 10f;
		stats.stat_BonusHealth.statTarget.Value = 10f;
		SO_Buff shield = Buff(BuffType.Invurnerability);
		shield.ApplyInvurnerability = true;
		stats.buffManager.AddBuff(shield);

		stats.Damage(20f, Vector3.zero, Vector3.up, EntityType.None);
		Assert.Equal(10f, stats.stat_BonusHealth.Value, 3);
		Assert.Equal(100f, stats.stat_health.Value, 3);
	}

	[Fact]
	public void UsingUpOneDrinkOfAStackKeepsTheRestAndGivesItsCup()
	{
		Network_Player player = HostPlayer();
		Item_Base cup = Item("Cup", 1);
		// Water stacks to 5, has 2 uses per item and leaves 1 cup after use.
		Item_Base water = Item("Water", 2, stackSize: 5, maxUses: 2);
		water.settings_consumeable.ItemAfterUse = new Cost(cup, 1);
		Slot slot = player.Inventory.GetSlot(0);
		// Three waters with 1 use left: IncrementUses(-1) finishes the one in use, so 2 waters
		// remain and 1 cup is added.
		slot.SetItem(new ItemInstance(water, 3, 1));

		slot.IncrementUses(-1);
		Assert.Equal(2, player.Inventory.GetItemCount("Water"));
		Assert.Equal(1, player.Inventory.GetItemCount("Cup"));
	}

	[Fact]
	public void UsingABuffItemAddsItsBuffAndABonusHealthItemRaisesBonusHealth()
	{
		Network_Player player = HostPlayer();
		GameObject held = new GameObject("HeldItem");
		held.transform.SetParent(player.transform, false);
		ApplyBuffComponent buffItem = held.AddComponent<ApplyBuffComponent>();
		buffItem.buffEffect = Buff(BuffType.Movement_Ground);
		// The bonus health component adds 15; bonus health starts at 0, so the result is exactly
		// 15.
		Set(held.AddComponent<AddBonusHealthComponent>(), "amount", 15f);
		player.Stats.stat_BonusHealth.Value = 0f;
		Host.RunFrames(1);

		// Both components are used directly through OnUse, which should leave exactly one
		// Movement_Ground buff on the player.
		buffItem.OnUse();
		held.GetComponent<AddBonusHealthComponent>().OnUse();
		Assert.Single(player.Stats.buffManager.buffs);
		Assert.Equal(15f, player.Stats.stat_BonusHealth.Value, 3);
	}

	[Fact]
	public void HazmatSuitDropsRadiationRefusesMoreAndComesOffWhenTheTimeIsUp()
	{
		Network_Player player = HostPlayer();
		BuffDisplayer();
		BuffManager buffs = player.Stats.buffManager;
		// A radiation buff is active before the suit goes on.
		buffs.AddBuff(Buff(BuffType.Radiation));
		Host.RunFrames(1);

		// Putting the suit on clears the radiation buff, and AddBuff for radiation then returns
		// null; after 60 more frames the suit is off and radiation is accepted again.
		player.HazmatSuit.EquipNetworked(1f);
		Host.RunFrames(1);
		Assert.True(player.HazmatSuit.Equipped);
		Assert.Empty(buffs.buffs);
		Assert.Null(buffs.AddBuff(Buff(BuffType.Radiation)));

		Host.RunFrames(60);
		Assert.False(player.HazmatSuit.Equipped);
		Assert.NotNull(buffs.AddBuff(Buff(BuffType.Radiation)));
	}

	[Fact]
	public void UnderwaterOxygenRunsOutAtItsRateAndComesBackAtTheSurface()
	{
		Network_Player player = HostPlayer();
		Stat_Oxygen oxygen = player.Stats.stat_oxygen;
		// The oxygen stat is given the player's person controller before the submersion state is
		// changed.
		Set(oxygen, "personController", player.PersonController);
		// Full submersion for 50 frames lowers oxygen from 100 to 99; back at the surface, 100
		// frames restore it to 100.
		player.PersonController.CameraSubmersionChanged(SubmersionState.Full, false);
		Host.RunFrames(50);
		Assert.Equal(99f, oxygen.Value, 2);

		player.PersonController.CameraSubmersionChanged(SubmersionState.None, false);
		Host.RunFrames(100);
		Assert.Equal(100f, oxygen.Value, 2);
	}

	[Fact]
	public void WornAirBottleSlowsOxygenLossAndWearsOnlyUnderwater()
	{
		Network_Player player = HostPlayer();
		Item_Base bottleItem = Item("AirBottle", 3, maxUses: 10);
		GameObject go = new GameObject("AirBottle");
		go.transform.SetParent(player.PlayerEquipment.transform, false);
		Equipment_AirBottle bottle = go.AddComponent<Equipment_AirBottle>();
		bottle.equipableItem = bottleItem;
		ComponentManager<PlayerEquipment>.Value = player.PlayerEquipment;
		Set(player.PlayerEquipment, "equipment", player.PlayerEquipment.GetComponentsInChildren<Equipment>());
		GameObject slotObject = new GameObject("EquipSlot");
		slotObject.SetActive(false);
		Slot_Equip slot = slotObject.AddComponent<Slot_Equip>();
		slot.textComponent = slotObject.AddComponent<Text>();
		slotObject.SetActive(true);
		Host.RunFrames(1);

		// Wearing the bottle cuts oxygen lost per second from 1 to 0.6, and the last assertion
		// shows it returns to 1 once the bottle is removed.
		slot.SetItem(bottleItem, 1);
		Assert.Equal(0.6f, player.Stats.stat_oxygen.GetOxygenLostPerSecond(), 3);
		// Sixty frames above water leave all 10 uses; sixty frames fully submerged use one,
		// leaving 9.
		Host.RunFrames(60);
		Assert.Equal(10, slot.itemInstance.Uses);
		player.PersonController.CameraSubmersionChanged(SubmersionState.Full, false);
		Host.RunFrames(60);
		Assert.Equal(9, slot.itemInstance.Uses);

		slot.SetItem(null, 0);
		Assert.Equal(1f, player.Stats.stat_oxygen.GetOxygenLostPerSecond(), 3);
	}

	[Fact]
	public void RespawnPenaltyKeepsAThirdOfEachStackAndTakesHalfOfEachToolsDurability()
	{
		Network_Player player = HostPlayer();
		Item("Plank", 1, stackSize: 20);
		Item_Base axe = Item("Axe", 2, maxUses: 10);
		Item_Base rod = Item("Rod", 3, maxUses: 10);
		PlayerInventory inventory = player.Inventory;
		// Ten planks; keeping a third leaves 3, since 10 / 3 is 3.33 and rounds down.
		inventory.AddItem("Plank", 10);
		// Half of maxUses 10 is 5: the axe goes from 8 to 3 uses, while the rod, at 4, would fall
		// below zero, so its slot is emptied.
		inventory.GetSlot(1).SetItem(new ItemInstance(axe, 1, 8));
		inventory.GetSlot(2).SetItem(new ItemInstance(rod, 1, 4));

		inventory.ClearInventoryLeaveSome();
		Assert.Equal(3, inventory.GetItemCount("Plank"));
		Assert.Equal(3, inventory.GetSlot(1).itemInstance.Uses);
		Assert.True(inventory.GetSlot(2).IsEmpty);
	}

	[Fact]
	public void NotificationsShowOneAtATimeInTheOrderAsked()
	{
		// Only Fresh is needed here; no player is involved.
		Engine.Fresh();
		GameObject go = new GameObject("Notifications");
		go.SetActive(false);
		NotificationManager manager = go.AddComponent<NotificationManager>();
		Notification research = go.AddComponent<Notification>();
		research.identifier = "Research";
		Notification note = go.AddComponent<Notification>();
		note.identifier = "Note";
		Set(manager, "notifications", new System.Collections.Generic.List<Notification> { research, note });
		go.SetActive(true);

		// ShowNotification returns the matching Notification, and null for an identifier it does
		// not hold, such as "Quest".
		Assert.Same(note, manager.ShowNotification("Note"));
		manager.ShowNotification("Research");
		Assert.Null(manager.ShowNotification("Quest"));
		// Note was asked for first, so after two frames it is shown while Research waits; hiding
		// Note lets Research show.
		Host.RunFrames(2);
		Assert.True(note.active);
		Assert.False(research.active);

		note.Hide();
		Host.RunFrames(2);
		Assert.True(research.active);
	}

	[Fact]
	public void OutfitDressesBodyArmsAndHairAndAHairStyleShowsOnlyItsModelsOnOthersView()
	{
		// The host player only sets up the session; the checks run on a second, non-local player's
		// model.
		HostPlayer();
		Network_Player other = ItemsPlayer2Tests.LocalPlayer(local: false);
		CharacterModelModifications model = other.currentModel;
		model.hairMeshes = new[] { model.gameObject.AddComponent<SkinnedMeshRenderer>() };
		Material body = new Material(Shader.Find("Standard"));
		Material hair = new Material(Shader.Find("Standard"));
		// One outfit exists, so ApplyOutfit(0) succeeds and ApplyOutfit(1) returns false.
		model.outfits = new[] { new Outfit { bodyMaterial = body, fpArmMaterial = body, hairMaterial = hair } };
		GameObject full = new GameObject("FullHair");
		GameObject cap = new GameObject("Cap");
		model.hairStyles = new[]
		{
			new HairStyleConnection { hairStyle = HairStyle.Full, models = new[] { full } },
			new HairStyleConnection { hairStyle = HairStyle.Bald, models = new[] { cap } },
		};

		Assert.True(other.ApplyOutfit(0));
		Assert.False(other.ApplyOutfit(1));
		Assert.Same(body, model.fullBodyMesh.sharedMaterial);
		Assert.Same(hair, model.hairMeshes[0].sharedMaterial);

		// Activating Bald shows the models of that style's connection and hides the Full style's
		// models.
		model.ActivateHairStyle(HairStyle.Bald, true);
		Assert.True(cap.activeSelf);
		Assert.False(full.activeSelf);
		Assert.Equal(HairStyle.Bald, model.CurrentHairStyle);
	}

	[Fact]
	public void MysteryPackageGivesABoxOnlyAfterThePlayedTimeWhileLootIsUnlearned()
	{
		Network_Player player = HostPlayer();
		Item("MysteryBox", 1);
		Item_Base hidden = Item("HiddenRecipe", 2);
		hidden.settings_recipe.HiddenInResearchTable = true;
		SO_MysteryPackageLoot loot = ScriptableObject.CreateInstance<SO_MysteryPackageLoot>();
		// The only possible loot is a recipe hidden in the research table and not yet learned.
		loot.possibleYield.Add(hidden);
		Pickup_Specific_MysteryPackage package = new GameObject("Package").AddComponent<Pickup_Specific_MysteryPackage>();
		Set(package, "mysteryBoxItem", ItemManager.GetItemByName("MysteryBox"));
		Set(package, "mysteryLoot", loot);
		// With the drop chance at 100, only the played time and whether the loot is learned change
		// between the calls below.
		Set(package, "mysteryLootDropChance", 100f);

		// At 29 minutes (1740 s) no box is given, at 30 minutes (1800 s) one is, and once the
		// hidden recipe is learned no further box comes.
		GameManager.TimePlayed = 29f * 60f;
		package.PickupSpecific(player.Inventory);
		Assert.Equal(0, player.Inventory.GetItemCount("MysteryBox"));
		GameManager.TimePlayed = 30f * 60f;
		package.PickupSpecific(player.Inventory);
		Assert.Equal(1, player.Inventory.GetItemCount("MysteryBox"));
		hidden.settings_recipe.Learned = true;
		package.PickupSpecific(player.Inventory);
		Assert.Equal(1, player.Inventory.GetItemCount("MysteryBox"));
	}

	[Fact]
	public void HostSeatsAGuestInTheFirstFreeSeatOnlyOnItsOwnRequestAndLetsItLeave()
	{
		Network_Player host = HostPlayer();
		ComponentManager<Raft_Network>.Value = host.Network;
		Network_Player guest = ItemsPlayer2Tests.LocalPlayer(local: false);
		guest.playerPivot = guest.transform;
		CSteamID guestID = new CSteamID(76561198000000002UL);
		guest.steamID = guestID;
		host.Network.remoteUsers.Add(guestID, guest);
		GameObject bench = new GameObject("Bench");
		bench.SetActive(false);
		AttachPlayer[] seats = { bench.AddComponent<AttachPlayer>(), bench.AddComponent<AttachPlayer>() };
		// Seat 0 already carries the host, so the guest's take request must land in seat 1, the
		// first free one.
		seats[0].carriedPlayer = host;
		Set(bench.AddComponent<PlayerSeat>(), "attachPlayerScripts", seats);
		bench.SetActive(true);
		PlayerSeat seat = bench.GetComponent<PlayerSeat>();

		// A take request naming the guest but sent from a third id is refused; the same request
		// from the guest's own id is accepted.
		Assert.False(seat.HandleDeserialize(new Message_PlayerTakeSeat(Messages.PlayerSeat_Take, guest, 0, guestID.m_SteamID), new CSteamID(76561198000000003UL)));
		Assert.True(seat.HandleDeserialize(new Message_PlayerTakeSeat(Messages.PlayerSeat_Take, guest, 0, guestID.m_SteamID), guestID));
		Assert.Same(guest, seats[1].carriedPlayer);
		Assert.False(guest.PersonController.IsMovementFree);

		// A Leave message from the guest frees seat 1.
		Assert.True(seat.HandleDeserialize(new Message_NetworkBehaviour_ID_SteamID(Messages.PlayerSeat_Leave, guest, 0, guestID), guestID));
		Assert.Null(seats[1].carriedPlayer);
	}

	static SO_ColorValue Colour(Item_Base paint)
	{
		SO_ColorValue colour = ScriptableObject.CreateInstance<SO_ColorValue>();
		// Each colour costs 4 of its paint item.
		colour.PaintCost.Add(new Cost(paint, 4));
		return colour;
	}

	[Fact]
	public void PaintCostIsHalvedPerColourWhenUsingTwoAndAgainForOneSide()
	{
		Network_Player player = HostPlayer();
		ComponentManager<Network_Player>.Value = player;
		string[] names = { "Red", "Blue", "Yellow", "White", "Black" };
		GameObject go = new GameObject("ColorMenu");
		go.SetActive(false);
		ColorMenu menu = go.AddComponent<ColorMenu>();
		ColorCounter[] counters = new ColorCounter[5];
		for (int i = 0; i < 5; i++)
		{
			// Each paint item goes into the menu's item_<colour>Paint field and each counter into
			// its <colour>Counter field.
			Set(menu, "item_" + names[i].ToLower() + "Paint", Item("Paint_" + names[i], i + 1, stackSize: 20));
			GameObject counter = new GameObject(names[i]);
			counter.transform.SetParent(go.transform, false);
			GameObject count = new GameObject("Count");
			count.transform.SetParent(counter.transform, false);
			counters[i] = new ColorCounter { text = count.AddComponent<Text>(), canvasgroup = counter.AddComponent<CanvasGroup>(), animator = counter.AddComponent<Animator>() };
			Set(menu, names[i].ToLower() + "Counter", counters[i]);
		}
		Set(menu, "secondaryButtonImage", go.AddComponent<Image>());
		Set(menu, "canvasGroupSecondary", go.AddComponent<CanvasGroup>());
		SO_ColorValue red = Colour(ItemManager.GetItemByName("Paint_Red"));
		SO_ColorValue blue = Colour(ItemManager.GetItemByName("Paint_Blue"));
		ColorPicker.Colors = new[] { red, blue };
		menu.primaryColorPicker = go.AddComponent<ColorPicker>();
		menu.secondaryColorPicker = new GameObject("Secondary").AddComponent<ColorPicker>();
		ColorButton blueButton = new GameObject("Blue").AddComponent<ColorButton>();
		blueButton.colorValues = blue;
		// UseTwoColors and the preview side are statics; they start at one colour and side 0 and
		// are set back to these values at the end.
		ColorMenu.UseTwoColors = false;
		PaintBrush.PreviewData.currentPreviewSide = 0;
		go.SetActive(true);
		Host.RunFrames(1);
		player.Inventory.AddItem("Paint_Red", 3);

		// One colour on both sides: red costs the full 4, and with 3 red held the counter shows
		// 3/4 and painting is refused.
		menu.RefreshPaintCost();
		Assert.Equal(4, menu.currentPaintCost.redCost);
		Assert.Equal("3/4", counters[0].text.text);
		Assert.False(menu.HasEnoughMaterialsToPaint());

		// Picking blue as the secondary colour and pressing the secondary button switches to two
		// colours, halving each cost to 2; previewing one side halves them again, to 1.
		menu.secondaryColorPicker.OnButtonClick(blueButton);
		menu.Button_Secondary();
		Assert.Equal(new[] { 2, 2 }, new[] { menu.currentPaintCost.redCost, menu.currentPaintCost.blueCost });
		PaintBrush.PreviewData.currentPreviewSide = 1;
		menu.RefreshPaintCost();
		Assert.Equal(new[] { 1, 1 }, new[] { menu.currentPaintCost.redCost, menu.currentPaintCost.blueCost });
		ColorMenu.UseTwoColors = false;
		PaintBrush.PreviewData.currentPreviewSide = 0;
	}

	[Fact]
	public void LeftClickLaunchesAFireworkFromTheHandAndUsesOneUp()
	{
		Network_Player player = HostPlayer();
		Item("Firework", 1, stackSize: 10);
		player.Inventory.AddItem("Firework", 2);
		GameObject prefab = new GameObject("FireworkRocket");
		prefab.SetActive(false);
		prefab.AddComponent<Rigidbody>();
		Firework rocket = prefab.AddComponent<Firework>();
		Set(rocket, "fireworkCollider", prefab.AddComponent<BoxCollider>());
		// The lifetime interval is pinned at 10 to 10, so the launched rocket's lifetime must be
		// exactly 10.
		rocket.lifeTimeInterval = new Interval_Float { minValue = 10f, maxValue = 10f };
		GameObject hand = new GameObject("FireworkHand");
		hand.transform.SetParent(player.transform, false);
		Firework_Hand launcher = hand.AddComponent<Firework_Hand>();
		launcher.fireworkPrefab = rocket;
		launcher.itemToRemove = ItemManager.GetItemByName("Firework");
		Set(launcher, "fireworkHandModel", new GameObject("Model"));
		// No menu is open, so the left click is taken by the firework hand.
		CanvasHelper.ActiveMenu = MenuType.None;
		MyInput.Keybinds["LMB"] = new Keybind("LMB", KeyCode.Mouse0);
		Host.SetKey(KeyCode.Mouse0, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.Mouse0, false);

		Assert.Equal(1, player.Inventory.GetItemCount("Firework"));
		Assert.Equal(33, player.Animator.anim.GetInteger("ItemID"));
		// FindObjectsOfType(true) includes inactive objects, so the predicate leaves out the
		// inactive prefab and exactly one other rocket must exist.
		Firework launched = Assert.Single(Object.FindObjectsOfType<Firework>(true), f => f != rocket);
		Assert.Equal(10f, launched.lifeTime, 3);
	}

	[Fact]
	public void WornBackpackOpensItsSlotsAndCannotComeOffWhileTheyHoldItems()
	{
		Network_Player player = HostPlayer();
		Item("Plank", 1, stackSize: 10);
		Item_Base bag = Item("Backpack", 2);
		// Three backpack-type slots under a PlayerInventory that then replaces the player's own
		// inventory.
		GameObject grid = new GameObject("BackpackInventory");
		grid.SetActive(false);
		Slot[] pockets = new Slot[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject go = new GameObject("Pocket" + i);
			go.transform.SetParent(grid.transform, false);
			pockets[i] = go.AddComponent<Slot>();
			pockets[i].slotType = SlotType.Backpack;
			pockets[i].textComponent = go.AddComponent<Text>();
		}
		PlayerInventory inventory = grid.AddComponent<PlayerInventory>();
		inventory.itemNameText = grid.AddComponent<Text>();
		inventory.itemDescriptionText = new GameObject("Description").AddComponent<Text>();
		inventory.itemImage = grid.AddComponent<Image>();
		grid.SetActive(true);
		player.Inventory = inventory;
		GameObject piece = new GameObject("Backpack");
		piece.transform.SetParent(player.PlayerEquipment.transform, false);
		Equipment_Backpack backpack = piece.AddComponent<Equipment_Backpack>();
		backpack.equipableItem = bag;
		// Two extra slots: wearing the bag shows pockets 0 and 1 and leaves pocket 2 hidden.
		backpack.extraBackpackSlots = 2;
		ComponentManager<PlayerEquipment>.Value = player.PlayerEquipment;
		Set(player.PlayerEquipment, "equipment", player.PlayerEquipment.GetComponentsInChildren<Equipment>());
		GameObject slotObject = new GameObject("EquipSlot");
		slotObject.SetActive(false);
		Slot_Equip wornSlot = slotObject.AddComponent<Slot_Equip>();
		wornSlot.textComponent = slotObject.AddComponent<Text>();
		slotObject.SetActive(true);
		Host.RunFrames(1);
		Slot hand = inventory.GetSlot(0);
		hand.SetItem(ItemManager.GetItemByName("Plank"), 5);

		// A pointer down on the hand slot followed by enter and up on pocket 0 drags the 5 planks;
		// without the bag, pocket 0 is hidden and stays empty.
		hand.OnPointerDown(null);
		pockets[0].OnPointerEnter(null);
		pockets[0].OnPointerUp(null);
		Assert.True(pockets[0].IsEmpty);
		Assert.False(pockets[0].gameObject.activeSelf);

		wornSlot.SetItem(bag, 1);
		Assert.Equal(new[] { true, true, false }, new[] { pockets[0].gameObject.activeSelf, pockets[1].gameObject.activeSelf, pockets[2].gameObject.activeSelf });
		hand.OnPointerDown(null);
		pockets[0].OnPointerEnter(null);
		pockets[0].OnPointerUp(null);
		Assert.Equal(5, pockets[0].itemInstance.Amount);
		// After a frame the worn slot is locked, since pocket 0 now holds items.
		Host.RunFrames(1);
		Assert.True(wornSlot.locked);
	}
}
