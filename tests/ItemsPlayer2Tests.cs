/*
 * These facts work without the start's scenes. Fresh lifts the statics, SetHost chooses the side,
 * GameMode installs a single difficulty, and Item registers only the items a fact needs.
 * LocalPlayer then builds the game canvas, hotbar, inventory and a player hierarchy by hand while
 * both are inactive. It wires their private fields with Set, invokes Network_Player's private
 * InitializeComponents, and activates them. The facts call bed, death, respawn and inventory
 * methods directly and run frames through Host. Dispose lifts the difficulty, death and busy
 * statics these facts set.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Engine;

// Player death, respawn, sleep, hotbar and starting items.
public class ItemsPlayer2Tests : System.IDisposable
{
	static Item_Base Item(string name, int index, bool usable = true)
	{
		Item_Base item = ScriptableObject.CreateInstance<Item_Base>();
		item.UniqueName = name;
		item.UniqueIndex = index;
		item.MaxUses = 1;
		item.settings_Inventory.StackSize = 1;
		item.settings_usable.isUsable = usable;
		Host.RegisterAsset("IItems/" + name, item);
		Set(typeof(ItemManager), "allAvailableItems", null);
		return item;
	}

	internal static SO_GameModeValue GameMode()
	{
		SO_GameModeValue mode = ScriptableObject.CreateInstance<SO_GameModeValue>();
		Set(typeof(GameModeValueManager), "isSetup", true);
		Set(typeof(GameModeValueManager), "gameModeValues", new[] { mode, mode });
		Set(typeof(GameModeValueManager), "currentDifficulty", mode);
		return mode;
	}

	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
		Player.LocalPlayerIsDead = false;
		PlayerItemManager.IsBusy = false;
	}

	// The game scene's canvas, locked pivot, hotbar and inventory, and a local player made like the
	// start's player prefab and joined as Network_Player.OnPlayerCreated joins it.
	internal static Network_Player LocalPlayer(bool local = true)
	{
		// The scene stays inactive while it is built, so components added here get their Awake
		// only at activation, with their references already set.
		GameObject scene = new GameObject("Scene");
		scene.SetActive(false);
		Add<CanvasHelper>(SceneFile.Child(scene, "Canvas")).displayTextManager = Add<DisplayTextManager>(SceneFile.Child(scene, "DisplayTexts"));
		GameManager gameManager = Add<GameManager>(SceneFile.Child(scene, "GameManager"));
		gameManager.lockedPivot = SceneFile.Child(scene, "LockedPivot").transform;
		Set(typeof(SingletonGeneric<GameManager>), "singleton", gameManager);
		// The initialized guard is lifted again before this SaveAndLoad is added, as Fresh lifts
		// it.
		Set(typeof(SaveAndLoad), "initialized", false);
		Add<SaveAndLoad>(SceneFile.Child(scene, "SaveAndLoad"));
		Add<InventoryPickup>(SceneFile.Child(scene, "InventoryPickup"));
		GameObject hotbar = SceneFile.Child(scene, "Hotbar");
		Add<Hotbar>(hotbar).hotbarSelectionTransform = Add<RectTransform>(SceneFile.Child(hotbar, "Selection"));
		// Ten hotbar slots, Slot0 to Slot9, each with a RectTransform and an amount Text.
		for (int i = 0; i < 10; i++)
		{
			Slot slot = Add<Slot>(SceneFile.Child(hotbar, "Slot" + i));
			Add<RectTransform>(slot.gameObject);
			slot.slotType = SlotType.Hotbar;
			slot.textComponent = Add<Text>(slot.gameObject);
		}
		GameObject inventory = SceneFile.Child(scene, "PlayerInventory");
		Add<Slot>(SceneFile.Child(inventory, "Slot")).textComponent = Add<Text>(SceneFile.Child(inventory, "Amount"));
		PlayerInventory playerInventory = Add<PlayerInventory>(inventory);
		playerInventory.itemNameText = Add<Text>(SceneFile.Child(inventory, "ItemName"));
		playerInventory.itemDescriptionText = Add<Text>(SceneFile.Child(inventory, "ItemDescription"));
		playerInventory.itemImage = Add<Image>(SceneFile.Child(inventory, "ItemImage"));
		playerInventory.gridLayoutGroup = Add<GridLayoutGroup>(inventory);

		GameObject player = new GameObject("Player");
		// The player is built inactive too, and is activated only after its network session is set
		// and InitializeComponents has run.
		player.SetActive(false);
		Add<CharacterController>(player);
		Network_Player network = Add<Network_Player>(player);
		PlayerStats stats = Add<PlayerStats>(player);
		Player playerScript = Add<Player>(player);
		playerScript.characterControllerCollider = player.GetComponent<CharacterController>();
		Add<WaterFloatOxygenBounds>(player);
		Add<PersonController>(player).enabled = false;
		GameObject statsObject = SceneFile.Child(player, "Stats");
		stats.stat_health = Add<Stat_Health>(SceneFile.Child(statsObject, "Health"));
		stats.stat_BonusHealth = Add<Stat_Health>(SceneFile.Child(statsObject, "BonusHealth"));
		stats.stat_hunger = BonusStat(statsObject, "Hunger");
		stats.stat_thirst = BonusStat(statsObject, "Thirst");
		stats.stat_oxygen = Add<Stat_Oxygen>(SceneFile.Child(statsObject, "Oxygen"));
		GameObject camera = SceneFile.Child(player, "Camera");
		Add<Camera>(camera);
		network.cameraBobAnimator = Add<Animator>(camera);
		Add<FlightCamera>(camera);
		GameObject animator = SceneFile.Child(player, "Animator");
		Add<PlayerAnimator>(animator).anim = Add<Animator>(animator);
		GameObject tools = SceneFile.Child(player, "Tools");
		Add<PlayerItemManager>(SceneFile.Child(tools, "PlayerItemManager"));
		Add<BlockCreator>(SceneFile.Child(tools, "BlockCreator"));
		Add<PlayerNetworkManager>(SceneFile.Child(tools, "PlayerNetworkManager"));
		Add<BedComponent>(SceneFile.Child(tools, "BedComponent"));
		Add<CarryingComponent>(SceneFile.Child(tools, "CarryingComponent"));
		// These private playerNetwork fields are set by reflection, as the prefab would set them.
		Set(Add<RessurectComponent>(SceneFile.Child(tools, "RessurectComponent")), "playerNetwork", network);
		PlayerBuffManager buffManager = Add<PlayerBuffManager>(SceneFile.Child(tools, "PlayerBuffManager"));
		buffManager.player = network;
		Set(buffManager, "entity", stats);
		Set(Add<PlayerEquipment>(SceneFile.Child(tools, "PlayerEquipment")), "playerNetwork", network);
		stats.buffManager = buffManager;
		Set(Add<HazmatSuit>(SceneFile.Child(tools, "HazmatSuit")), "playerNetwork", network);
		GameObject model = SceneFile.Child(animator, "CharacterModel");
		network.currentModel = Add<CharacterModelModifications>(model);
		network.currentModel.thirdPersonSettings = new ThirdPerson();
		network.currentModel.incapacitatedCollider = Add<BoxCollider>(model);
		network.currentModel.fullBodyMesh = Add<SkinnedMeshRenderer>(SceneFile.Child(model, "Body"));
		Set(network.currentModel, "armMesh", Add<SkinnedMeshRenderer>(SceneFile.Child(model, "Arms")));
		Set(network.currentModel, "fullBodyMeshHazmat", SceneFile.Child(model, "BodyHazmat"));
		Set(network.currentModel, "armMeshHazmat", SceneFile.Child(model, "ArmsHazmat"));

		scene.SetActive(true);
		// Whether the player is local is set after the scene is active and before the player is.
		Set(network, "isLocalPlayer", local);
		// The game's own local set-up puts the local player's collider out of its rays.
		player.layer = LayerMask.NameToLayer(local ? "LocalPlayer" : "Player");
		GameObject session = new GameObject("Raft_Network");
		session.SetActive(false);
		network.Network = Add<Raft_Network>(session);
		// The private setup is invoked by reflection, the way OnPlayerCreated joins a player.
		typeof(Network_Player).GetMethod("InitializeComponents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(network, null);
		player.SetActive(true);
		hotbar.GetComponent<Hotbar>().playerNetwork = network;
		// One frame lets Start run on the newly active objects.
		Host.RunFrames(1);
		return network;
	}

	static Stat_Bonus_Consumable BonusStat(GameObject parent, string name)
	{
		GameObject go = SceneFile.Child(parent, name);
		Stat_Bonus_Consumable stat = Add<Stat_Bonus_Consumable>(go);
		stat.Normal = Add<Stat_Consumable>(SceneFile.Child(go, "Normal"));
		stat.Bonus = Add<Stat_Consumable>(SceneFile.Child(go, "Bonus"));
		return stat;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	static Bed Bed(string tag)
	{
		GameObject go = new GameObject("Bed");
		go.SetActive(false);
		go.tag = tag;
		Bed bed = go.AddComponent<Bed>();
		Set(bed, "sleepPoint", SceneFile.Child(go, "Sleep").transform);
		Set(bed, "respawnPoint", SceneFile.Child(go, "Respawn").transform);
		bed.RespawnPoint.position = new Vector3(0f, 2f, 0f);
		Set(bed, "healthPercentage", 50f);
		Set(bed, "hungerPercentage", 40f);
		Set(bed, "thirstPercentage", 30f);
		return bed;
	}

	[Fact]
	public void StartingItemsAreTheToolsOrOnlyTheHookByGameMode()
	{
		Engine.Fresh();
		SetHost(true);
		SO_GameModeValue mode = GameMode();
		foreach (string name in new[] { "Hammer", "Axe", "PaintBrush", "Hook_Plastic" })
		{
			// Each index is the name's length (6, 3, 10, 12), so all four differ.
			Item(name, name.Length);
		}
		PlayerInventory inventory = LocalPlayer().Inventory;
		mode.playerSpecificVariables.giveStartingItems = true;
		inventory.GiveStartingItems();
		// With giveStartingItems on, the three tools are given and the hook is not; with it off,
		// only the hook is.
		Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { inventory.GetItemCount("Hammer"), inventory.GetItemCount("Axe"), inventory.GetItemCount("PaintBrush"), inventory.GetItemCount("Hook_Plastic") });
		inventory.Clear();
		mode.playerSpecificVariables.giveStartingItems = false;
		inventory.GiveStartingItems();
		Assert.Equal(new[] { 0, 1 }, new[] { inventory.GetItemCount("Hammer"), inventory.GetItemCount("Hook_Plastic") });
	}

	[Fact]
	public void HotbarKeyPutsAUsableItemInHandAndAnUnusableOneEmptiesTheHand()
	{
		Engine.Fresh();
		SetHost(true);
		GameMode();
		Item("Axe", 1);
		Item("Plank", 2, usable: false);
		Network_Player player = LocalPlayer();
		player.Inventory.GetSlot(1).SetItem(ItemManager.GetItemByName("Axe"), 1);
		player.Inventory.GetSlot(2).SetItem(ItemManager.GetItemByName("Plank"), 1);
		// Hotbar1 maps to slot 1 and Hotbar2 to slot 2, bound to Alpha2 and Alpha3.
		MyInput.Keybinds["Hotbar1"] = new Keybind("Hotbar1", KeyCode.Alpha2);
		MyInput.Keybinds["Hotbar2"] = new Keybind("Hotbar2", KeyCode.Alpha3);
		Host.SetKey(KeyCode.Alpha2, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.Alpha2, false);
		Assert.Equal("Axe", player.PlayerItemManager.useItemController.GetCurrentItemInHand().UniqueName);
		Assert.True(player.Inventory.hotbar.IsSelectedHotSlot(player.Inventory.GetSlot(1)));

		// The plank is not usable, so selecting its slot empties the hand while the selection
		// still moves to index 2.
		Host.SetKey(KeyCode.Alpha3, true);
		Host.RunFrames(1);
		Assert.Null(player.PlayerItemManager.useItemController.GetCurrentItemInHand());
		Assert.Equal(2, player.Inventory.hotbar.GetSelectedSlotIndex());
	}

	[Fact]
	public void SleepingAttachesThePlayerToTheBedAndWakingPutsThemAtItsRespawnPoint()
	{
		Engine.Fresh();
		SetHost(true);
		GameMode();
		Network_Player player = LocalPlayer();
		Bed bed = Bed("Untagged");
		Assert.True(player.BedComponent.Sleep(bed));
		Assert.True(player.BedComponent.Sleeping);
		Assert.True(PlayerItemManager.IsBusy);
		// A second Sleep while already sleeping returns false.
		Assert.False(player.BedComponent.Sleep(bed));

		Assert.True(player.BedComponent.StopSleep());
		Assert.False(player.BedComponent.Sleeping);
		Assert.False(PlayerItemManager.IsBusy);
		Assert.Null(player.BedComponent.CurrentBed);
		// The player wakes at the bed's respawn point, height 2.
		Assert.Equal(2f, player.transform.position.y, 3);
	}

	[Fact]
	public void ReplicatedDeathClearsBuffsLaysThePlayerDownAndHappensOnce()
	{
		Engine.Fresh();
		// The fact runs as a client with a player that is not local, which is the replicated case.
		SetHost(false);
		GameMode();
		Network_Player player = LocalPlayer(local: false);
		SO_Buff slow = ScriptableObject.CreateInstance<SO_Buff>();
		slow.BuffDuration = 10f;
		player.Stats.buffManager.AddBuff(slow);
		int deaths = 0;
		player.Stats.OnDeath += () => deaths++;

		// One Kill must fire OnDeath exactly once and clear the ten-second buff.
		player.PlayerScript.Kill(true);
		Host.RunFrames(1);
		Assert.True(player.PlayerScript.IsDead);
		Assert.Empty(player.Stats.buffManager.buffs);
		Assert.Equal(1, deaths);
		Assert.True(player.Animator.anim.GetBool("Dead"));
		Assert.True(player.PlayerScript.incapacitatedCollider.enabled);
	}

	[Fact]
	public void RespawnAtTheRespawnPointSetsStatsByTheBedAndClearsTheInventory()
	{
		Engine.Fresh();
		SetHost(true);
		SO_GameModeValue mode = GameMode();
		// With this flag on, respawning empties the inventory.
		mode.playerSpecificVariables.clearInventoryOnSurrender = true;
		Item("Axe", 1);
		Network_Player player = LocalPlayer();
		player.Inventory.AddItem("Axe", 1);

		player.PlayerScript.StartRespawn(Bed("RespawnPointBed"), true);
		Assert.False(Player.LocalPlayerIsDead);
		Assert.False(player.Animator.anim.GetBool("Dead"));
		Assert.Equal(0, player.Inventory.GetItemCount("Axe"));
		// Health comes back to 50% of its maximum and thirst to 30%, the bed's percentages.
		Assert.Equal(player.Stats.stat_health.Max * 0.5f, player.Stats.stat_health.Value, 3);
		Assert.Equal(player.Stats.stat_thirst.Normal.Max * 0.3f, player.Stats.stat_thirst.Normal.Value, 3);
		// The respawn-point bed completes at once: the player is out of the bed again.
		Assert.False(player.BedComponent.Sleeping);
		Assert.Null(player.BedComponent.CurrentBed);
	}
}
