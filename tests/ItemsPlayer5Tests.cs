/*
 * Tests that drive player, item and network components through the Engine test host. Each test
 * rebuilds the scene with Engine.Fresh, makes this process the host, and builds a game mode and
 * local player with the ItemsPlayer2Tests helpers. It then fills private fields by reflection with
 * Set, simulates keys and frames with Host.SetKey and Host.RunFrames, and asserts on the outcome.
 * Game mode values, the busy flag, keybinds and the item cache are static and outlive a test, so
 * Dispose and the Item helper reset them. The expected values in several tests assume fifty frames
 * make one second of game time.
 */
using UnityEngine;
using Xunit;
using static Engine;

// Ground movement, player keys, item description, melee, binoculars, instruments, radio and item nets.
public class ItemsPlayer5Tests : System.IDisposable
{
	/// <summary>
	/// Registers the asset under "IItems/" and clears ItemManager's cached list, so the next lookup
	/// by name reloads and finds it. MaxUses of 10 is why one melee hit leaves 9 uses.
	/// </summary>
	static Item_Base Item(string name, int index)
	{
		Item_Base item = ScriptableObject.CreateInstance<Item_Base>();
		item.UniqueName = name;
		item.UniqueIndex = index;
		item.MaxUses = 10;
		item.settings_Inventory.StackSize = 1;
		item.settings_usable.isUsable = true;
		Host.RegisterAsset("IItems/" + name, item);
		Set(typeof(ItemManager), "allAvailableItems", null);
		return item;
	}

	/// <summary>
	/// xUnit calls this after each test. It resets the statics the tests change: game mode setup,
	/// the busy flag the binoculars raise, and every keybind.
	/// </summary>
	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
		PlayerItemManager.IsBusy = false;
		MyInput.Keybinds.Clear();
	}

	static void Bind(string name, KeyCode key, KeyCode alt = KeyCode.None)
	{
		// Replaces any earlier binding of the same name, so a test can rebind a key freely.
		MyInput.Keybinds[name] = new Keybind(name, key, alt);
	}

	// The local player with its controller switched on as the player prefab has it.
	static Network_Player Walker()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		// The player's pivot is a child object named "Pivot".
		player.playerPivot = SceneFile.Child(player.gameObject, "Pivot").transform;
		PersonController controller = player.PersonController;
		// The three emitter fields, the terrain raycaster, the settings and the mouse look are all
		// in place before the controller is enabled below.
		Set(controller, "eventEmitter_footstep", player.gameObject.AddComponent<FMODUnity.StudioEventEmitter>());
		Set(controller, "eventEmitter_fall2D", player.gameObject.AddComponent<FMODUnity.StudioEventEmitter>());
		Set(controller, "eventEmitter_fall3D", player.gameObject.AddComponent<FMODUnity.StudioEventEmitter>());
		player.transform.position = new Vector3(0f, 10f, 0f);
		controller.terrainRaycaster = player.gameObject.AddComponent<Terrain_GroundRaycaster>();
		Controls();
		// The vertical mouse look exists but stays disabled, so mouse input does not turn the
		// camera during movement tests.
		player.PlayerScript.mouseLookYScript = player.CameraTransform.gameObject.AddComponent<MouseLook>();
		player.PlayerScript.mouseLookYScript.enabled = false;
		controller.enabled = true;
		// One frame lets the newly enabled controller run its first update before the test starts
		// pressing keys.
		Host.RunFrames(1);
		return player;
	}

	// The settings menu's controls box with its run toggle and sensitivity slider.
	static ControlsSettingsBox Controls()
	{
		GameObject settings = SceneFile.Root("Settings");
		// ComponentManager<Settings>.Value holds the single Settings instance that other
		// components look up.
		ComponentManager<Settings>.Value = settings.AddComponent<Settings>();
		ControlsSettingsBox controls = ComponentManager<Settings>.Value.controls = settings.AddComponent<ControlsSettingsBox>();
		// The run toggle and sensitivity slider are private fields, so reflection fills them.
		Set(controls, "toggleRunToggle", settings.AddComponent<UnityEngine.UI.Toggle>());
		Set(controls, "sensitivitySlider", settings.AddComponent<UnityEngine.UI.Slider>());
		return controls;
	}

	[Fact]
	public void WalkKeyMovesThePlayerForwardAtWalkSpeedAndSprintDoublesIt()
	{
		Network_Player player = Walker();
		// W is the main key and S the alternate key of the same "Walk" binding.
		Bind("Walk", KeyCode.W, KeyCode.S);
		Bind("Sprint", KeyCode.LeftShift);
		Vector3 start = player.transform.position;
		Host.SetKey(KeyCode.W, true);
		Host.RunFrames(5);
		Vector3 walked = player.transform.position - start;
		// Five frames cover 0.1 s, so walking at 3 units per second moves 3 × 0.1 = 0.3 along z.
		Assert.Equal(3f * 0.1f, walked.z, 2);
		// W stays held, so these next five frames walk and sprint together.
		Host.SetKey(KeyCode.LeftShift, true);
		Host.RunFrames(5);
		// Subtracting the first stretch isolates the sprint frames: 6 × 0.1 = 0.6, twice the
		// walking distance.
		Assert.Equal(6f * 0.1f, (player.transform.position - start - walked).z, 2);
	}

	[Fact]
	public void InventoryKeyOpensAndClosesTheInventoryButNotWhileAStorageIsOpenAndThirdPersonKeyToggles()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		// The player needs a storage manager, because the test later opens a storage on it.
		Set(player, "storageManager", SceneFile.Child(player.gameObject, "StorageManager").AddComponent<StorageManager>());
		Bind("Inventory", KeyCode.Tab);
		Bind("Thirdperson", KeyCode.F5);
		Press(KeyCode.Tab);
		Assert.Equal(MenuType.Inventory, CanvasHelper.ActiveMenu);
		// With a storage open, a second Tab press leaves the inventory menu open.
		player.StorageManager.currentStorage = new GameObject("Chest").AddComponent<Storage_Small>();
		Press(KeyCode.Tab);
		Assert.Equal(MenuType.Inventory, CanvasHelper.ActiveMenu);
		// Once the storage is closed again, Tab closes the inventory.
		player.StorageManager.currentStorage = null;
		Press(KeyCode.Tab);
		Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);

		// Each F5 press flips the third-person state, so two presses return it to first person.
		Press(KeyCode.F5);
		Assert.True(player.currentModel.thirdPersonSettings.ThirdPersonState);
		Press(KeyCode.F5);
		Assert.False(player.currentModel.thirdPersonSettings.ThirdPersonState);
	}

	/// <summary>
	/// Holds the key for exactly one frame and then releases it for one frame. The release frame
	/// lets the next Press count as a new key-down.
	/// </summary>
	static void Press(KeyCode key)
	{
		Host.SetKey(key, true);
		Host.RunFrames(1);
		Host.SetKey(key, false);
		Host.RunFrames(1);
	}

	[Fact]
	public void HoveringAFilledSlotShowsItsItemsNameDescriptionAndImageAndLeavingClearsThem()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		Item_Base axe = Item("Axe", 1);
		axe.settings_Inventory.DisplayName = "Axe";
		axe.settings_Inventory.Description = "Chops";
		PlayerInventory inventory = ItemsPlayer2Tests.LocalPlayer().Inventory;
		inventory.GetSlot(0).SetItem(axe, 1);
		// Hover handling does not need pointer data, so null is passed.
		inventory.GetSlot(0).OnPointerEnter(null);
		Assert.Equal(new[] { "Axe", "Chops" }, new[] { inventory.itemNameText.text, inventory.itemDescriptionText.text });
		Assert.True(inventory.itemImage.enabled);
		inventory.GetSlot(0).OnPointerExit(null);
		// The joined string is empty only when both the name and the description text were
		// cleared.
		Assert.Equal("", inventory.itemNameText.text + inventory.itemDescriptionText.text);
		Assert.False(inventory.itemImage.enabled);
	}

	[Fact]
	public void HoldingLeftButtonWithBinocularsZoomsInAfterTheFadeAndReleasingRestoresViewAndSensitivity()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		ControlsSettingsBox controls = Controls();
		controls.MouseSensitivity = 1f;
		CanvasHelper canvas = ComponentManager<CanvasHelper>.Value;
		canvas.binocularImage = SceneFile.Child(canvas.gameObject, "Binoculars");
		canvas.genericBlackFade = SceneFile.Child(canvas.gameObject, "Fade").AddComponent<FadePanel>();
		canvas.genericBlackFade.canvasGroup = canvas.genericBlackFade.gameObject.AddComponent<CanvasGroup>();
		GameObject go = SceneFile.Child(player.gameObject, "Binoculars");
		// The object stays inactive while the component and its private fields are set, so its
		// enable-time setup sees those values.
		go.SetActive(false);
		Binoculars binoculars = go.AddComponent<Binoculars>();
		Set(binoculars, "binocularModel", go.AddComponent<MeshRenderer>());
		// The fade runs at speed 10, and the zoomed field of view is 30.
		Set(binoculars, "fadeSpeed", 10f);
		Set(binoculars, "minFOV", 30f);
		go.SetActive(true);
		Host.RunFrames(1);
		Bind("LMB", KeyCode.Mouse0);

		Host.SetKey(KeyCode.Mouse0, true);
		// Fifteen frames, 0.3 s, give the fade time to finish before the zoomed state is checked.
		Host.RunFrames(15);
		Assert.True(PlayerItemManager.IsBusy);
		Assert.True(canvas.binocularImage.activeSelf);
		Assert.Equal(30f, player.Camera.fieldOfView, 3);
		// Zooming halves the mouse sensitivity, from 1 to 0.5.
		Assert.Equal(0.5f, controls.MouseSensitivity, 3);
		Host.SetKey(KeyCode.Mouse0, false);
		// After release the view goes back to 50 and the sensitivity to 1, and the busy flag
		// drops.
		Host.RunFrames(15);
		Assert.False(PlayerItemManager.IsBusy);
		Assert.False(canvas.binocularImage.activeSelf);
		Assert.Equal(50f, player.Camera.fieldOfView, 3);
		Assert.Equal(1f, controls.MouseSensitivity, 3);
	}

	[Fact]
	public void MeleeHitOnAnEnemyDamagesItByTheModesMultiplierAndWearsTheWeaponInHand()
	{
		Engine.Fresh();
		SetHost(true);
		SO_GameModeValue mode = ItemsPlayer2Tests.GameMode();
		// Outgoing damage against enemies is scaled by 0.5, and tool wear by 1.
		mode.playerSpecificVariables.outgoingDamageMultiplierPVE = 0.5f;
		mode.toolVariables.toolDurabilityLossMultiplier = 1f;
		Item("Spear", 1);
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		player.Inventory.GetSlot(0).SetItem(ItemManager.GetItemByName("Spear"), 1);
		GameObject managers = SceneFile.Root("Managers");
		// The melee hit needs these managers registered in ComponentManager. Network_Host's
		// private network points at the player's network.
		ComponentManager<NetworkIDManager>.Value = managers.AddComponent<NetworkIDManager>();
		ComponentManager<Network_Host>.Value = managers.AddComponent<Network_Host>();
		ComponentManager<Network_Host_Entities>.Value = managers.AddComponent<Network_Host_Entities>();
		Set(ComponentManager<Network_Host>.Value, "network", player.Network);
		GameObject go = SceneFile.Child(player.gameObject, "Spear");
		go.SetActive(false);
		MeleeWeapon spear = go.AddComponent<MeleeWeapon>();
		Set(spear, "damage", 20);
		go.SetActive(true);
		Host.RunFrames(1);
		Network_Entity shark = SceneFile.Root("Shark").AddComponent<Network_Entity>();
		shark.entityType = EntityType.Enemy;
		shark.stat_health = shark.gameObject.AddComponent<Stat_Health>();
		shark.gameObject.SetActive(true);
		// Health is set only after activation, so the stat's own setup cannot overwrite it.
		shark.stat_health.Value = 50f;

		// Damage 20 × multiplier 0.5 = 10, so health goes from 50 to 40. The spear in slot 0 goes
		// from 10 uses to 9.
		spear.OnHitEntity(new RaycastHit(), shark);
		Assert.Equal(40f, shark.stat_health.Value, 3);
		Assert.Equal(9, player.Inventory.GetSlot(0).itemInstance.Uses);
	}

	[Fact]
	public void HandheldRadioPlaysWhileSelectedAndStopsASecondAfterPuttingItAway()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		ComponentManager<Network_Player>.Value = ItemsPlayer2Tests.LocalPlayer();
		GameObject go = SceneFile.Root("Radio");
		HandHeld_Radio radio = go.AddComponent<HandHeld_Radio>();
		radio.eventEmitter_radioOn = go.AddComponent<FMODUnity.StudioEventEmitter>();
		// Gives the emitter an event path to play.
		radio.eventEmitter_radioOn.Event = "event:/Radio";
		go.SetActive(true);
		Host.RunFrames(1);

		radio.OnSelect();
		Assert.True(radio.eventEmitter_radioOn.IsPlaying());
		radio.OnDeSelect();
		// Forty frames is 0.8 s, so the radio is still on. Twenty more frames (1.2 s in all) pass
		// the one-second delay, and it stops.
		Host.RunFrames(40);
		Assert.True(radio.eventEmitter_radioOn.IsPlaying());
		Host.RunFrames(20);
		Assert.False(radio.eventEmitter_radioOn.IsPlaying());
	}

	[Fact]
	public void SeatedPlayerPlaysANoteByItsHotbarKeyAndShiftRaisesItAnOctave()
	{
		Network_Player player = Walker();
		player.PlayerScript.mouseLookXScript = player.gameObject.AddComponent<MouseLook>();
		player.PlayerScript.mouseLookXScript.enabled = false;
		// The player is entered in the network's user table and the network is registered, so the
		// instrument can look the player up.
		player.Network.remoteUsers.Add(new Steamworks.CSteamID(76561198000000001UL), player);
		ComponentManager<Raft_Network>.Value = player.Network;
		GameObject piano = SceneFile.Root("Piano");
		FMODUnity.StudioEventEmitter note = SceneFile.Child(piano, "Key0").AddComponent<FMODUnity.StudioEventEmitter>();
		note.Event = "event:/Piano";
		AttachPlayer seat = piano.AddComponent<AttachPlayer>();
		Set(piano.AddComponent<PlayerSeat>(), "attachPlayerScripts", new[] { seat });
		Instrument instrument = piano.AddComponent<Instrument>();
		Set(instrument, "playerSeat", piano.GetComponent<PlayerSeat>());
		// The private keys field gets a new empty instance of whatever type it is declared as, so
		// it is not null when FindEmittersAssignKeys runs.
		Set(instrument, "keys", System.Activator.CreateInstance(typeof(Instrument).GetField("keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).FieldType));
		piano.SetActive(true);
		// Runs after activation, so the "Key0" emitter under the piano already exists.
		instrument.FindEmittersAssignKeys();
		Host.RunFrames(1);
		// Seats the player, because only a seated player plays notes.
		seat.StartCarryingPlayer(player);
		Bind("Hotbar0", KeyCode.Alpha1);

		Host.SetKey(KeyCode.Alpha1, true);
		Host.RunFrames(1);
		Assert.True(note.IsPlaying());
		// The first hotbar key plays the emitter with a pitch parameter of 8.
		Assert.Equal(8f, System.Array.Find(note.Params, p => p.Name == "pitch").Value);
		Host.SetKey(KeyCode.Alpha1, false);
		// Alpha1 is released in the same frame as Shift goes down, so pressing it again next frame
		// is a fresh key-down.
		Host.SetKey(KeyCode.LeftShift, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.Alpha1, true);
		Host.RunFrames(1);
		// With Shift held, the same key sets the pitch to 15.
		Assert.Equal(15f, System.Array.Find(note.Params, p => p.Name == "pitch").Value);
	}

	[Fact]
	public void ItemNetTakesAFloatingPickupOnceAndHandsItsYieldToThePlayerWhoEmptiesIt()
	{
		Engine.Fresh();
		SetHost(true);
		ItemsPlayer2Tests.GameMode();
		Item_Base plank = Item("Plank", 1);
		plank.settings_Inventory.Stackable = true;
		plank.settings_Inventory.StackSize = 20;
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		player.steamID = new Steamworks.CSteamID(76561198000000001UL);
		player.Network.remoteUsers.Add(player.steamID, player);
		// The player's ID is stored as the network's local ID, so this player counts as the local
		// one.
		Set(player.Network, "localSteamID", player.steamID);
		ComponentManager<Raft_Network>.Value = player.Network;
		ComponentManager<NetworkIDManager>.Value = SceneFile.Child(player.gameObject, "IDs").AddComponent<NetworkIDManager>();
		// PickupObjectManager keeps its network in a static field.
		Set(typeof(PickupObjectManager), "network", player.Network);
		Set(player, "pickupScript", player.gameObject.AddComponent<Pickup>());
		new GameObject("PoolManager").AddComponent<PoolManager>();
		new GameObject("PickupObjectManager").AddComponent<PickupObjectManager>();
		GameObject net = SceneFile.Root("ItemNet");
		ItemCollector collector = net.AddComponent<ItemCollector>();
		Set(collector, "collectorCollider", net.AddComponent<BoxCollider>());
		// ~0 sets every bit, so the net collects from all layers.
		collector.collectMask = ~0;
		net.SetActive(true);
		GameObject floating = SceneFile.Root("Plank");
		SO_ItemYield yield = ScriptableObject.CreateInstance<SO_ItemYield>();
		// Emptying this pickup yields 2 planks.
		yield.yieldAssets = new System.Collections.Generic.List<Cost> { new Cost(plank, 2) };
		PickupItem pickup = floating.AddComponent<PickupItem>();
		pickup.yieldHandler = floating.AddComponent<YieldHandler>();
		pickup.yieldHandler.yieldAsset = yield;
		pickup.networkID = floating.AddComponent<PickupItem_Networked>();
		pickup.networkID.spawnType = ObjectSpawnType.GameObject;
		WaterFloatDravelin2 water = floating.AddComponent<WaterFloatDravelin2>();
		BoxCollider body = floating.AddComponent<BoxCollider>();
		floating.SetActive(true);
		Host.RunFrames(1);

		// The same collider enters twice. The second entry must not add the pickup again.
		net.SendMessage("OnTriggerEnter", body);
		net.SendMessage("OnTriggerEnter", body);
		Assert.Single(collector.collectedItems);
		// A collected pickup is parented to the net, and its float script and collider are
		// switched off.
		Assert.Same(net.transform, floating.transform.parent);
		Assert.False(water.enabled || body.enabled);
		// The pickup's yield of 2 planks goes into the player's inventory, and the net's list is
		// emptied.
		collector.AddCollectedItemsToPlayer(player);
		Assert.Equal(2, player.Inventory.GetItemCount("Plank"));
		Assert.Empty(collector.collectedItems);
	}
}
