/*
 * Builds small host-side Unity scenes by hand and checks, as xUnit facts, how blocks are placed,
 * laid out and removed on the raft, and how cooking stands, crop plots, sails, doors, storage,
 * batteries, anchor stands and trophy holders behave. Every fact starts with Engine.Fresh and then
 * wires only the components it needs, using the helpers at the top: PrefabObject for prefabs, Item
 * and LoadItems for item assets, Scene for the GameManager and its locked pivot, and HostPlayer
 * for the host's player and network. Time passes only through Host.RunFrames. Read against the
 * battery test's name, the frame counts run at 50 frames a second, so 500 frames are its ten
 * seconds. Static registries such as ComponentManager values and Sail.AllSails outlive a fact, so
 * some facts clear or null them.
 */
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;
using static Engine;

// Building, raft movement and the stations on the raft, run as the host.
public class BuildingRaftTests
{
	// Prefabs sit under an inactive holder, so only their copies run.
	static GameObject PrefabObject(string name)
	{
		// The object hangs under the scene file's "Assets" root, and its local pose is kept
		// because worldPositionStays is false.
		GameObject go = new GameObject(name);
		go.transform.SetParent(SceneFile.Root("Assets").transform, false);
		return go;
	}

	// The item assets the game loads once at start-up.
	internal static void LoadItems(params Item_Base[] items)
	{
		foreach (Item_Base item in items)
		{
			// Each asset is registered under "IItems/" plus its name, so loading code can find it
			// by path.
			Host.RegisterAsset("IItems/" + item.name, item);
		}
		// The private static item list is nulled through reflection before Initialize runs, so
		// initialization does not start from a list left by an earlier fact in the same process.
		typeof(ItemManager).GetField("allAvailableItems", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		ItemManager.Initialize();
	}

	// The host's player with its session, as Raft_Network spawns it (no one else in the game).
	static Network_Player HostPlayer()
	{
		// Host mode is set before any network object is created, so they all start as host.
		SetHost(true);
		new GameObject("NetworkManagers").AddComponent<NetworkIDManager>();
		Network_Player player = new GameObject("Player").AddComponent<Network_Player>();
		// The Raft_Network goes on the scene file's "Network" root, and the player keeps a
		// reference to it as its Network.
		player.Network = SceneFile.Root("Network").AddComponent<Raft_Network>();
		// Registering the player as the ComponentManager value makes it the player that other
		// components look up.
		ComponentManager<Network_Player>.Value = player;
		return player;
	}

	/// <summary>
	/// Creates a bare item asset whose name and UniqueName are the same string. The index is what
	/// other code matches against, for example the 300 in the trophy message below.
	/// </summary>
	internal static Item_Base Item(string name, int index)
	{
		Item_Base item = ScriptableObject.CreateInstance<Item_Base>();
		item.name = name;
		item.UniqueName = name;
		item.UniqueIndex = index;
		return item;
	}

	// The scene's GameManager; its locked pivot is the raft that blocks are built on.
	static GameManager Scene()
	{
		// The tagged "InventoryParent" object exists before the GameManager is activated, so
		// anything that looks it up by tag during activation finds it.
		new GameObject("InventoryParent").tag = "InventoryParent";
		GameObject go = SceneFile.Root("GameManager");
		GameManager gameManager = go.AddComponent<GameManager>();
		gameManager.lockedPivot = SceneFile.Child(go, "lockedPivot").transform;
		// Activation comes only after lockedPivot is assigned, so the GameManager never runs
		// without its pivot.
		go.SetActive(true);
		return gameManager;
	}

	[Fact]
	public void PlacedFoundationSnapsToGridUnderPivotAndIsCounted()
	{
		Engine.Fresh();
		SetHost(true);
		GameManager gameManager = Scene();
		Item_Base foundation = Item("Block_Foundation", 2);
		Block prefab = PrefabObject("Foundation").AddComponent<Block>();
		prefab.buildableItem = foundation;
		// The prefab and the item point at each other, so CreateBlock can go from the item to a
		// prefab and the copy knows its item.
		foundation.settings_buildable.blockPrefabs = new[] { prefab };
		BlockCreator creator = SceneFile.Root("BlockCreator").AddComponent<BlockCreator>();
		// FoundationCount is static and can carry over from earlier facts, so the fact compares
		// against the count taken before placing.
		int foundations = BlockCreator.FoundationCount;

		Block block = creator.CreateBlock(foundation, new Vector3(0.8f, 0.1f, -2.1f), Vector3.zero, DPS.Default, -1, true, 0, 0, 0);

		Assert.Same(gameManager.lockedPivot, block.transform.parent);
		// The expected position is each coordinate rounded to the nearest multiple of 0.75: 0.8
		// becomes 0.75, 0.1 becomes 0 and -2.1 becomes -2.25. The position is local to the pivot.
		Assert.Equal(new Vector3(0.75f, 0f, -2.25f), block.transform.localPosition);
		Assert.True(block.hasBeenPlaced);
		// The block is registered under its ObjectIndex, so the static lookup returns this very
		// instance.
		Assert.Same(block, BlockCreator.GetBlockByObjectIndex(block.ObjectIndex));
		Assert.Equal(foundations + 1, BlockCreator.FoundationCount);
		// An item with no buildable prefabs gives CreateBlock nothing to copy, so it returns null
		// instead of a block.
		Assert.Null(creator.CreateBlock(Item("Nothing", 999), Vector3.zero, Vector3.zero, DPS.Default, -1, true, 0, 0, 0));
	}

	[Fact]
	public void NewGameLayoutLaysFourFoundationsThatMakeTheRaftBounds()
	{
		Engine.Fresh();
		SetHost(true);
		GameManager gameManager = Scene();
		Item_Base foundation = Item("Block_Foundation", 2);
		Block prefab = PrefabObject("Foundation").AddComponent<Block>();
		prefab.buildableItem = foundation;
		foundation.settings_buildable.blockPrefabs = new[] { prefab };
		// Unlike the first fact, the foundation is loaded into ItemManager here, because the
		// new-game layout finds its foundations through the item list rather than through a direct
		// reference.
		LoadItems(foundation);
		RaftBounds bounds = new GameObject("RaftBounds").AddComponent<RaftBounds>();
		GameObject tools = new GameObject("BlockCreator");
		BlockCreator creator = tools.AddComponent<BlockCreator>();
		// The BlockCreator's object is turned inactive after the component is added, and
		// CreateNewGameLayout is then called directly.
		tools.SetActive(false);

		creator.CreateNewGameLayout();

		Assert.Equal(4, bounds.FoundationCount);
		Assert.Equal(4, bounds.WalkableBlocksCount);
		// A width and length of 3 fit four foundations laid two by two, each 1.5 across.
		Assert.Equal(3f, bounds.Width);
		Assert.Equal(3f, bounds.Length);
		// The layout is centred on the locked pivot's world position.
		Assert.Equal(gameManager.lockedPivot.position, bounds.Center);
	}

	[Fact]
	public void RemovingABlockTakesDownOnlyUnstableNeighboursInReach()
	{
		Engine.Fresh();
		SetHost(true);
		Scene();
		// Removing a block involves a SoundManager, so one is registered for this fact.
		ComponentManager<SoundManager>.Value = SceneFile.Root("Sound").AddComponent<SoundManager>();
		BlockCreator creator = SceneFile.Root("BlockCreator").AddComponent<BlockCreator>();
		Item_Base foundation = Item("Block_Foundation", 2);
		Item_Base wall = Item("Block_Wall", 5);
		foreach (Item_Base item in new[] { foundation, wall })
		{
			Block prefab = PrefabObject(item.name).AddComponent<Block>();
			prefab.buildableItem = item;
			StableComponent stable = prefab.gameObject.AddComponent<StableComponent>();
			stable.requiredGizmoColliders = new GizmoBox[0];
			// Walls need one supporting hit to stand and foundations need none, so only a wall can
			// fall once its support is gone.
			stable.requiredHitCount = item == wall ? 1 : 0;
			item.settings_buildable.blockPrefabs = new[] { prefab };
		}
		Block floor = creator.CreateBlock(foundation, Vector3.zero, Vector3.zero, DPS.Default, -1, true, 0, 0, 0);
		Block otherFloor = creator.CreateBlock(foundation, new Vector3(BlockCreator.BlockSize, 0f, 0f), Vector3.zero, DPS.Default, -1, true, 0, 0, 0);
		// nearWall stands on floor at half a floor's height, so floor is its support.
		Block nearWall = creator.CreateBlock(wall, new Vector3(0f, BlockCreator.HalfFloorHeight, 0f), Vector3.zero, DPS.Default, -1, true, 0, 0, 0);
		// farWall is at x = 6, outside the reach of the removed block, so it is never rechecked
		// and stays even though it has no support.
		Block farWall = creator.CreateBlock(wall, new Vector3(6f, BlockCreator.HalfFloorHeight, 0f), Vector3.zero, DPS.Default, -1, true, 0, 0, 0);

		BlockCreator.RemoveBlock(floor, null, false);
		// Unity destroys objects at the end of a frame, so a few frames must run before the
		// destroyed blocks compare equal to null.
		Host.RunFrames(5);
		Assert.True(floor == null && nearWall == null);
		Assert.True(otherFloor != null && farWall != null);
		// The placed-block list must drop destroyed blocks and not just keep null entries.
		Assert.DoesNotContain(null, BlockCreator.GetPlacedBlocks());
	}

	[Fact]
	public void BlockRepairIsCappedAtMaxHealth()
	{
		Engine.Fresh();
		Block block = new GameObject("Wall").AddComponent<Block>();
		// A new block starts at 100 health, so 30 damage leaves 70.
		block.Damage(30);
		Assert.Equal(70, block.Health);
		Assert.True(block.CanBeRepaired());
		// A repair of 50 would give 120, but health stops at 100, and a block at full health can
		// no longer be repaired.
		block.Repair(50);
		Assert.Equal(100, block.Health);
		Assert.False(block.CanBeRepaired());
	}

	[Fact]
	public void CookingStandCooksOnlyWhileFuelBurns()
	{
		Engine.Fresh();
		HostPlayer();
		Item_Base fish = Item("Raw_Mackerel", 10);
		fish.settings_cookable.CookingTime = 1f;
		GameObject go = SceneFile.Root("Grill");
		// The slot and fuel are children of the grill, so the stand can reach them once its object
		// is active.
		CookingSlot slot = SceneFile.Child(go, "Slot").AddComponent<CookingSlot>();
		Fuel fuel = SceneFile.Child(go, "Fuel").AddComponent<Fuel>();
		Block_CookingStand stand = go.AddComponent<Block_CookingStand>();
		stand.fuel = fuel;
		go.SetActive(true);
		// OnFinishedPlacement is called by hand after activation, the same as when a player places
		// the block.
		stand.OnFinishedPlacement();

		slot.StartCooking(fish, new[] { slot });
		// 100 frames is 2 s, twice the 1 s cook time, yet nothing cooks without fuel.
		Host.RunFrames(100);
		Assert.False(slot.IsComplete);

		fuel.AddFuel(1);
		// After 25 frames (0.5 s) the fire is burning but the 1 s cook is not yet done. After 30
		// more frames (1.1 s in all) it is done.
		Host.RunFrames(25);
		Assert.True(fuel.IsBurning());
		Assert.False(slot.IsComplete);
		Host.RunFrames(30);
		Assert.True(slot.IsComplete);
		Host.RunFrames(2);
		Assert.False(fuel.IsBurning());
		// Once the cook finishes, the fire goes out within two frames and the unit of fuel is
		// still counted, not used up.
		Assert.Equal(1, fuel.GetFuelCount());

		// One fuel burns 50 s: a longer cook stops with the fire.
		slot.ResetSlot();
		// The cook now takes 60 s (3000 frames), longer than the 50 s one fuel lasts.
		fish.settings_cookable.CookingTime = 60f;
		slot.StartCooking(fish, new[] { slot });
		Host.RunFrames(3000);
		Assert.Equal(0, fuel.GetFuelCount());
		Assert.False(fuel.IsBurning());
		Assert.False(slot.IsComplete);
	}

	[Fact]
	public void SeedGrowsInCropplotOnlyWhenWatered()
	{
		Engine.Fresh();
		Network_Player player = HostPlayer();
		Plant plantPrefab = PrefabObject("Plant_Potato").AddComponent<Plant>();
		plantPrefab.item = Item("Seed_Potato", 20);
		// The plant prefab needs a pickup with a networked id, so that a planted copy can later be
		// picked up.
		plantPrefab.pickupComponent = plantPrefab.gameObject.AddComponent<PickupItem>();
		plantPrefab.pickupComponent.networkID = plantPrefab.gameObject.AddComponent<PickupItem_Networked>();
		// Set writes the private grow time, so the plant is fully grown after 1 s of growth.
		Set(plantPrefab, "growTime", 1f);
		GameObject go = SceneFile.Root("Cropplot");
		Cropplot plot = go.AddComponent<Cropplot>();
		// The plot gets a single slot, so a second seed has nowhere to go.
		plot.plantationSlots.Add(new PlantationSlot { transform = SceneFile.Child(go, "Slot").transform });
		go.SetActive(true);
		PlantManager plantManager = SceneFile.Child(player.gameObject, "PlantManager").AddComponent<PlantManager>();
		// The PlantManager is assigned to the player's PlantManager property through reflection,
		// so PlantSeed runs for this player.
		typeof(Network_Player).GetProperty("PlantManager").SetValue(player, plantManager);

		Assert.True(plantManager.PlantSeed(plot, plantPrefab, 77, false, false));
		// The second seed is refused because the plot's only slot is taken.
		Assert.False(plantManager.PlantSeed(plot, plantPrefab, 78, false, false));
		Plant plant = plot.plantationSlots[0].plant;
		Assert.True(plot.IsFull && plot.SlotsNeedWater());
		Host.RunFrames(100);
		// Without water the grow timer does not advance, even after 100 frames.
		Assert.Equal(0f, plant.GetGrowTimer());

		plot.AddWater(false);
		Assert.False(plot.SlotsNeedWater());
		Host.RunFrames(60);
		// 60 frames is 1.2 s, past the 1 s grow time.
		Assert.True(plant.FullyGrown());

		plant.PullRoots();
		// Pulling the roots empties the slot and also clears its water, so a new seed needs
		// watering again.
		Assert.False(plot.IsFull || plot.plantationSlots[0].hasWater);
	}

	[Fact]
	public void RaftDriftsForwardTurnsWithOpenSailAndHoldsAtAnchor()
	{
		Engine.Fresh();
		SetHost(true);
		GameManager.IsInNewGame = true;
		// With isSetup false, GameModeValueManager has to load its mode assets again, and the two
		// registered below are the ones it finds under "GameModeSO/".
		Set(typeof(GameModeValueManager), "isSetup", false);
		Host.RegisterAsset("GameModeSO/Normal", ScriptableObject.CreateInstance<SO_GameModeValue>());
		Host.RegisterAsset("GameModeSO/Easy", ScriptableObject.CreateInstance<SO_GameModeValue>());
		ComponentManager<Raft_Network>.Value = SceneFile.Root("Network").AddComponent<Raft_Network>();
		// AllSails is a static list shared across facts, so it is cleared here. Otherwise sails
		// from earlier facts would push this raft.
		Sail.AllSails.Clear();
		GameObject go = SceneFile.Root("Raft");
		Raft raft = go.AddComponent<Raft>();
		Rigidbody body = go.AddComponent<Rigidbody>();
		go.AddComponent<RaftBounds>();
		go.AddComponent<RaftWeightManager>();
		// The raft's private body and idle emitter are wired before activation, so it has them
		// when it starts.
		Set(raft, "body", body);
		Set(raft, "eventEmitter_idle", SceneFile.Child(go, "Idle").AddComponent<FMODUnity.StudioEventEmitter>());
		go.SetActive(true);

		Host.RunFrames(100);
		Assert.True(body.velocity.z > 0f);
		// With no sail, only the z velocity is positive, and x stays 0 to three decimal places.
		Assert.Equal(0f, body.velocity.x, 3);

		GameObject sailGo = SceneFile.Root("Sail");
		Sail sail = sailGo.AddComponent<Sail>();
		Set(sail, "animator", sailGo.AddComponent<Animator>());
		Set(sail, "rotationTransform", SceneFile.Child(sailGo, "Mast").transform);
		Set(sail, "eventEmitter_sailFlap", sailGo.AddComponent<FMODUnity.StudioEventEmitter>());
		sailGo.SetActive(true);
		// The sail counts as part of the raft only once a Block on its object has finished
		// placement.
		sailGo.AddComponent<Block>().OnFinishedPlacement();
		sail.SetRotation(45f);
		sail.Open();
		// Velocity is reset before each run, so each check measures only the push from the current
		// sail setting.
		body.velocity = Vector3.zero;
		Host.RunFrames(50);
		Assert.True(body.velocity.x > 0f && body.velocity.z > 0f);

		// A sail turned back and sideways cancels the forward drift.
		sail.SetRotation(135f);
		body.velocity = Vector3.zero;
		Host.RunFrames(50);
		Assert.True(body.velocity.x > 0f);
		// Turned to 135°, the sail still pushes sideways but cancels the forward drift exactly, so
		// z is exactly 0.
		Assert.Equal(0f, body.velocity.z);

		raft.AddAnchor(false);
		body.velocity = Vector3.zero;
		Host.RunFrames(50);
		// The anchor holds the raft still however the sail is set.
		Assert.Equal(Vector3.zero, body.velocity);
		// The network registration is cleared so later facts do not pick up this fact's
		// Raft_Network.
		ComponentManager<Raft_Network>.Value = null;
	}

	[Fact]
	public void DoorOpensAndClosesOnlyOncePlaced()
	{
		Engine.Fresh();
		GameObject go = SceneFile.Root("Door");
		Door door = go.AddComponent<Door>();
		BoxCollider collider = go.AddComponent<BoxCollider>();
		Set(door, "animator", go.AddComponent<Animator>());
		// The door's private animator and collider are wired before activation. The collider is
		// what opening disables.
		Set(door, "doorCollider", collider);
		go.SetActive(true);

		door.Deserialize(new Message_NetworkBehaviour(Messages.Door_Open, door), CSteamID.Nil);
		// An open message is ignored while the door is not yet a placed block.
		Assert.False(door.open);
		go.AddComponent<Block>().OnFinishedPlacement();
		door.Deserialize(new Message_NetworkBehaviour(Messages.Door_Open, door), CSteamID.Nil);
		// An open door turns off its collider, so players can pass through it.
		Assert.True(door.open && !collider.enabled);
		door.Deserialize(new Message_NetworkBehaviour(Messages.Door_Close, door), CSteamID.Nil);
		Assert.False(door.open);
		Assert.True(collider.enabled);
	}

	[Fact]
	public void StorageOpensForOnePlayerAtATimeWithItsOwnInventory()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		StorageManager hostStorage = SceneFile.Child(host.gameObject, "StorageManager").AddComponent<StorageManager>();
		// The second player with its own StorageManager stands for a guest, to show that a chest
		// locks to whoever opens it.
		StorageManager otherStorage = SceneFile.Child(new GameObject("Other").AddComponent<Network_Player>().gameObject, "StorageManager").AddComponent<StorageManager>();
		Inventory.Parent = new GameObject("InventoryParent").transform;
		Inventory inventoryPrefab = PrefabObject("StorageInventory").AddComponent<Inventory>();
		Storage_Small[] chests = new Storage_Small[2];
		for (int i = 0; i < 2; i++)
		{
			chests[i] = new GameObject("Chest").AddComponent<Storage_Small>();
			chests[i].inventoryPrefab = inventoryPrefab;
			chests[i].OnFinishedPlacement();
		}
		// Each chest makes its own copy of the inventory prefab at placement. None is shared.
		Assert.NotSame(chests[0].GetInventoryReference(), chests[1].GetInventoryReference());
		// Chest inventories are parented under Inventory.Parent, not under the chest.
		Assert.Same(Inventory.Parent, chests[0].GetInventoryReference().transform.parent);

		Assert.True(otherStorage.OpenStorage(chests[0]));
		Assert.True(chests[0].IsOpen);
		// While the guest has the chest open, the host cannot open it.
		Assert.False(hostStorage.OpenStorage(chests[0]));
		Assert.True(otherStorage.CloseStorage(chests[0]));
		// Closing twice fails the second time, because the chest is already closed.
		Assert.False(chests[0].IsOpen || otherStorage.CloseStorage(chests[0]));

		Inventory inventory = chests[1].GetInventoryReference();
		Object.Destroy(chests[1].gameObject);
		Host.RunFrames(2);
		Assert.DoesNotContain(chests[1], StorageManager.allStorages);
		// Destroying a chest removes it from the static allStorages list and also destroys the
		// inventory it made.
		Assert.True(inventory == null);
	}

	[Fact]
	public void BatteryDrainsOneUseEveryTenSecondsWhileOnAndSwitchesOffEmpty()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		Item_Base batteryItem = Item("Battery", 176);
		LoadItems(batteryItem);
		GameObject go = SceneFile.Root("Receiver");
		Battery battery = go.AddComponent<Battery>();
		battery.itemEnabler = go.AddComponent<ItemObjectEnabler>();
		Set(battery, "networkBehaviourID", go.AddComponent<Chair>());
		go.SetActive(true);
		// One frame runs after activation, so the battery's start-up code has run before items are
		// inserted.
		Host.RunFrames(1);

		Assert.True(battery.Insert(null, 2));
		// A battery that already holds a battery item refuses a second one.
		Assert.False(battery.Insert(null, 5));
		Message_Battery_OnOff turnOn = new Message_Battery_OnOff(Messages.Battery_OnOff, host.Network.NetworkIDManager, CSteamID.Nil, 0, 0, true);
		// The on message is applied through OnBatteryMessage, which returns true when it switches
		// the battery on.
		Assert.True(battery.OnBatteryMessage(turnOn));
		Host.RunFrames(499);
		// After 499 frames (9.98 s) no use has been drained. After 501 frames one has, so a use
		// goes every 500 frames, or 10 s.
		Assert.Equal(2, battery.BatteryUses);
		Host.RunFrames(2);
		Assert.Equal(1, battery.BatteryUses);
		Host.RunFrames(500);
		Assert.Equal(0, battery.BatteryUses);
		// When the last use drains, the battery switches itself off, and an on message is then
		// refused.
		Assert.False(battery.On);
		Assert.False(battery.OnBatteryMessage(turnOn));
	}

	[Fact]
	public void AnchorStandSwapsTheThrownAnchorForItsLandedModel()
	{
		Engine.Fresh();
		Raft raft = SceneFile.Root("Raft").AddComponent<Raft>();
		// The stand looks up the raft through ComponentManager, so the raft is registered before
		// the stand is activated.
		ComponentManager<Raft>.Value = raft;
		GameObject go = SceneFile.Root("AnchorStand");
		Anchor_Throwable_Stand stand = go.AddComponent<Anchor_Throwable_Stand>();
		GameObject model = SceneFile.Child(go, "Model");
		Set(stand, "pickupModel", model);
		Set(stand, "rope", SceneFile.Child(go, "Rope").AddComponent<Rope>());
		Set(stand, "ropeConnectionTransform", go.transform);
		go.SetActive(true);
		GameObject thrown = SceneFile.Root("ThrownAnchor");
		Set(stand, "thrownAnchor", thrown.AddComponent<Anchor>());
		Transform landed = new GameObject("Landed").transform;
		landed.position = new Vector3(3f, -20f, 8f);

		// The create message carries the landed transform. Deserializing it as host starts the
		// swap.
		stand.Deserialize(new Message_ThrowableStandCreate(Messages.ThrowableStandCreate, stand, landed), CSteamID.Nil);
		Host.RunFrames(1);

		// One frame later the stand counts as fully anchored, the raft is anchored, the pickup
		// model sits where the anchor landed and the thrown anchor object is destroyed.
		Assert.True(stand.FullyAnchored && raft.IsAnchored);
		Assert.Equal(landed.position, model.transform.position);
		Assert.True(thrown == null);
	}

	[Fact]
	public void TrophyHolderTakesOneTrophyAndOnlyFromItsSender()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		CSteamID guestID = new CSteamID(76561198000000007UL);
		Network_Player guest = new GameObject("Guest").AddComponent<Network_Player>();
		guest.steamID = guestID;
		// The guest is known to the host network under its Steam id, so messages can be checked
		// against it.
		host.Network.remoteUsers.Add(guestID, guest);
		// The holder reaches the network through ComponentManager, so the host's network is
		// registered here and cleared at the end.
		ComponentManager<Raft_Network>.Value = host.Network;
		Item_Base skull = Item("Trophy_Skull", 300);
		LoadItems(skull);
		TrophyHolder holder = new GameObject("TrophyHolder").AddComponent<TrophyHolder>();
		Set(holder, "itemObjectEnabler", holder.gameObject.AddComponent<ItemObjectEnabler>());
		NetworkIDManager manager = host.Network.NetworkIDManager;

		// The place message names the guest as sender and asks for item index 300, which is the
		// skull's UniqueIndex.
		Message_PlaceTrophyOnBoard place = new Message_PlaceTrophyOnBoard(Messages.TrophyHolder_Place, guestID, manager, holder.ObjectIndex, 300);
		// The same message received from any other Steam id than the sender it names is refused.
		Assert.False(holder.Deserialize(place, new CSteamID(76561198000000008UL)));
		Assert.True(holder.Deserialize(place, guestID));
		Assert.Same(skull, holder.GetCurrentItem());
		// Once the holder has a trophy, a second place is refused.
		Assert.False(holder.Deserialize(place, guestID));
		Assert.True(holder.Deserialize(new Message_PickupTrophyOnBoard(Messages.TrophyHolder_Pickup, guestID, manager, holder.ObjectIndex), guestID));
		Assert.False(holder.IsOccupied);
		ComponentManager<Raft_Network>.Value = null;
	}
}
