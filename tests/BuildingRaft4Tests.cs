/*
 * Tests battery-powered raft blocks, the receiver's radar, the tic-tac-toe board and snowmobile
 * seating, all as the host. Each test builds a scene with the HostPlayer and Guest helpers from
 * BuildingRaft3Tests and loads item definitions from BuildingRaftTests where needed. It then
 * drives blocks through Deserialize with hand-made messages, or through direct calls, and advances
 * time with Host.RunFrames. Batteries are children of their block and are tied to it through a
 * shared BatterySlot helper.
 */
using Steamworks;
using UnityEngine;
using Xunit;
using static BuildingRaft3Tests;
using static Engine;

// Battery-driven stations (electric stove, purifier), the receiver's radar, the tic-tac-toe board and snowmobile seats, run as the host.
public class BuildingRaft4Tests
{
	/// <summary>
	/// Adds a Battery with its item enabler under the parent. Its networkBehaviourID field points
	/// at the owning networked behaviour.
	/// </summary>
	static Battery BatterySlot(GameObject parent, MonoBehaviour_ID_Network owner)
	{
		Battery battery = SceneFile.Child(parent, "Battery").AddComponent<Battery>();
		battery.itemEnabler = battery.gameObject.AddComponent<ItemObjectEnabler>();
		Set(battery, "networkBehaviourID", owner);
		return battery;
	}

	[Fact]
	public void ElectricStoveCooksOnlyWithABatteryInsertedAndSwitchesItOffWhenDone()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		Network_Player guest = Guest(host);
		// The battery item has to be loaded before a battery can be inserted.
		BuildingRaftTests.LoadItems(BuildingRaftTests.Item("Battery", 176));
		Item_Base fish = BuildingRaftTests.Item("Raw_Mackerel", 10);
		// A one-second cooking time keeps the run short.
		fish.settings_cookable.CookingTime = 1f;
		GameObject go = SceneFile.Root("ElectricStove");
		CookingSlot slot = SceneFile.Child(go, "Slot").AddComponent<CookingSlot>();
		Block_CookingStand_Electric stove = go.AddComponent<Block_CookingStand_Electric>();
		CookingStand_Electric receiver = go.AddComponent<CookingStand_Electric>();
		// The stove and its message receiver sit on the same object, and the receiver holds a link
		// back to the block.
		receiver.blockCookingStand = stove;
		stove.battery = BatterySlot(go, receiver);
		go.SetActive(true);
		stove.OnFinishedPlacement();

		slot.StartCooking(fish, new[] { slot });
		Host.RunFrames(100);
		// Without a battery, 100 frames neither finish the food nor turn anything on.
		Assert.False(slot.IsComplete || stove.battery.On);

		// The insert comes from the guest with 3 uses. The battery still reports 3 after the cook.
		Message_Battery insert = new Message_Battery(Messages.Battery_Insert, host.Network.NetworkIDManager, guest.steamID, receiver.ObjectIndex, 3);
		Assert.True(receiver.Deserialize(insert, guest.steamID));
		Host.RunFrames(2);
		Assert.True(stove.battery.On);
		Host.RunFrames(50);
		Assert.True(slot.IsComplete);
		// Once the food is done, the stove switches the battery off.
		Assert.False(stove.battery.On);
		Assert.Equal(3, stove.battery.BatteryUses);
	}

	[Fact]
	public void ElectricPurifierPumpsOneWaterPerBatteryUseUntilTheBatteryIsEmpty()
	{
		Engine.Fresh();
		HostPlayer();
		BuildingRaftTests.LoadItems(BuildingRaftTests.Item("Battery", 176));
		GameObject go = SceneFile.Root("Purifier");
		Electric_Purifier purifier = go.AddComponent<Electric_Purifier>();
		purifier.tank = SceneFile.Child(go, "Tank").AddComponent<Tank>();
		// A capacity of 5 keeps the tank from filling up during the test, so only the battery
		// limits pumping.
		purifier.tank.maxCapacity = 5f;
		Set(purifier.tank, "networkBehaviourID", purifier);
		purifier.battery = BatterySlot(go, purifier);
		purifier.waterGaugeFill = SceneFile.Child(go, "Gauge").AddComponent<ObjectScaler>();
		purifier.pumpTimer = new TimerEventer(1f);
		go.SetActive(true);
		go.AddComponent<Block_ElectricPurifier>().OnFinishedPlacement();

		Host.RunFrames(100);
		// Without a battery the purifier pumps nothing.
		Assert.Equal(0f, purifier.tank.CurrentTankAmount);
		// Inserting 2 uses allows exactly two pumps: one water per use, giving 2 water and 0 uses
		// at the end.
		purifier.battery.Insert(null, 2);
		Host.RunFrames(51);
		Assert.Equal(1f, purifier.tank.CurrentTankAmount);
		Assert.Equal(1, purifier.battery.BatteryUses);
		Host.RunFrames(200);
		Assert.Equal(2f, purifier.tank.CurrentTankAmount);
		Assert.Equal(0, purifier.battery.BatteryUses);
	}

	// After a chunk point goes, the receiver keeps no radar dot too many (no duplicate of a live point).
	[Fact]
	public void RecieverKeepsOneRadarDotPerUnlockedChunkPoint()
	{
		Engine.Fresh();
		HostPlayer();
		ChunkManager chunks = SceneFile.Root("ChunkManager").AddComponent<ChunkManager>();
		ComponentManager<ChunkManager>.Value = chunks;
		ComponentManager<NoteBook>.Value = SceneFile.Root("NoteBook").AddComponent<NoteBook>();
		// The unlocked type list is static, and the test clears it at the end so that it doesn't
		// carry into other tests.
		NoteBook.unlockedChunkPointType.Add(ChunkPointType.Landmark_Small);
		SO_ChunkSpawnRuleAsset rule = ScriptableObject.CreateInstance<SO_ChunkSpawnRuleAsset>();
		Set(rule, "chunkPointType", ChunkPointType.Landmark_Small);
		for (int i = 0; i < 3; i++)
		{
			// Three points, 100 units apart, all of the type the receiver displays.
			chunks.AddChunkPoint(new ChunkPoint { rule = rule, worldPosition = new Vector3(i * 100f, 0f, 0f) });
		}
		GameObject go = SceneFile.Root("Reciever");
		Reciever reciever = go.AddComponent<Reciever>();
		Set(reciever, "dotPrefab", SceneFile.Root("Dot").AddComponent<Reciever_Dot>());
		Set(reciever, "dotParent", SceneFile.Child(go, "Radar").AddComponent<RectTransform>());
		Set(reciever, "typesToDisplay", new System.Collections.Generic.List<ChunkPointType> { ChunkPointType.Landmark_Small });

		reciever.UpdateRadarPointsFromChunkManager();
		Assert.Equal(3, reciever.GetRecieverRadarDots().Count);
		// The point is removed straight from the chunk manager's list, so the receiver only learns
		// of it on the next update.
		chunks.GetChunkPointsFromPointType(ChunkPointType.Landmark_Small).RemoveAt(0);
		reciever.UpdateRadarPointsFromChunkManager();
		Assert.Equal(2, reciever.GetRecieverRadarDots().Count);
		NoteBook.unlockedChunkPointType.Clear();
	}

	[Fact]
	public void TicTacToeSquaresTakeXThenOUpToTheBrickLimitAndGiveBackAPlacedOne()
	{
		Engine.Fresh();
		HostPlayer();
		GameObject go = SceneFile.Root("TicTacToe");
		InteractableButton_Networked_TicTacToe[] squares = new InteractableButton_Networked_TicTacToe[3];
		for (int i = 0; i < squares.Length; i++)
		{
			GameObject square = SceneFile.Child(go, "Square" + i);
			square.AddComponent<RaycastInteractable>();
			squares[i] = square.AddComponent<InteractableButton_Networked_TicTacToe>();
			squares[i].renderer = square.AddComponent<MeshRenderer>();
			squares[i].renderer.enabled = false;
			squares[i].filter = square.AddComponent<MeshFilter>();
		}
		Block_TicTacToe board = go.AddComponent<Block_TicTacToe>();
		Mesh x = new Mesh();
		Set(board, "squares", squares);
		Set(board, "meshX", x);
		// With a limit of 2 bricks, the third press is refused.
		Set(board, "maxPlacedBricks", 2);
		foreach (InteractableButton_Networked_TicTacToe square in squares)
		{
			Set(square, "blockTicTacToe", board);
			Set(square, "messageReciever", go.AddComponent<Chair>());
		}
		go.SetActive(true);

		squares[0].ButtonPress_Fake();
		squares[1].ButtonPress_Fake();
		squares[2].ButtonPress_Fake();
		Assert.True(squares[0].renderer.enabled && squares[1].renderer.enabled);
		// The first press places X and the second places O, which is not the X mesh.
		Assert.Same(x, squares[0].filter.sharedMesh);
		Assert.NotSame(x, squares[1].filter.sharedMesh);
		Assert.False(squares[2].renderer.enabled);
		Assert.True(board.IsFullOfPlacedBricks());

		// Pressing a placed square takes its brick back. That leaves only the O, so X goes next.
		squares[0].ButtonPress_Fake();
		Assert.False(squares[0].renderer.enabled);
		Assert.True(board.ShouldPlaceXNext());
	}

	// A guest who can be seated: stats to watch for death and a controller to switch off.
	static Network_Player Rider(Network_Player host, ulong id)
	{
		GameObject go = SceneFile.Root("Rider");
		Network_Player player = go.AddComponent<Network_Player>();
		player.steamID = new CSteamID(id);
		// Seating moves the rider under a seat, and playerPivot gives the seat a pivot to work
		// with.
		player.playerPivot = SceneFile.Child(go, "Pivot").transform;
		// Registering the rider under its ID lets the snowmobile find it from the ID in a message.
		host.Network.remoteUsers.Add(player.steamID, player);
		Set(player, "stats", go.AddComponent<PlayerStats>());
		PersonController controller = go.AddComponent<PersonController>();
		// The controller gets a water float to work with once it is switched back on.
		controller.waterFloat = go.AddComponent<WaterFloatOxygenBounds>();
		Set(player, "controller", controller);
		return player;
	}

	[Fact]
	public void SnowmobileSeatsTheFirstRiderAsDriverRefusesAFullOneAndForgedRequests()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		Network_Player[] riders = { Rider(host, 76561198000000011UL), Rider(host, 76561198000000012UL), Rider(host, 76561198000000013UL) };
		GameObject go = SceneFile.Root("Snowmobile");
		Snowmobile snowmobile = go.AddComponent<Snowmobile>();
		// Two seats for three riders, so the third request finds the snowmobile full.
		AttachPlayer[] seats = new AttachPlayer[2];
		for (int i = 0; i < seats.Length; i++)
		{
			seats[i] = SceneFile.Child(go, "Seat" + i).AddComponent<AttachPlayer>();
			seats[i].firstPersonParent = seats[i].transform;
		}
		Set(snowmobile, "attachPlayerScripts", seats);
		NetworkIDManager ids = host.Network.NetworkIDManager;

		foreach (Network_Player rider in riders)
		{
			Message_Snowmobile_TakeSeat take = new Message_Snowmobile_TakeSeat(Messages.Snowmobile_TakeSeat, ids, snowmobile.ObjectIndex, rider.steamID.m_SteamID);
			// The first two riders are seated and the third is refused.
			Assert.Equal(rider != riders[2], snowmobile.Deserialize(take, rider.steamID));
		}
		Assert.Same(riders[0], snowmobile.DrivingPlayer);
		Assert.Same(seats[1].transform, riders[1].transform.parent);
		// A seated passenger is parented to the second seat, and their controller is switched off.
		Assert.False(riders[1].PersonController.enabled);

		Message_NetworkBehaviour_ID_SteamID leave = new Message_NetworkBehaviour_ID_SteamID(Messages.Snowmobile_LeaveSeat, ids, snowmobile.ObjectIndex, riders[0].steamID);
		// The leave request names rider 0 but comes from rider 2's ID, so it is refused.
		Assert.False(snowmobile.Deserialize(leave, riders[2].steamID));
		Assert.True(snowmobile.Deserialize(leave, riders[0].steamID));
		Assert.True(riders[0].PersonController.enabled);
		// With the driver's seat free again, the third rider takes it and becomes the driver.
		Assert.True(snowmobile.Deserialize(new Message_Snowmobile_TakeSeat(Messages.Snowmobile_TakeSeat, ids, snowmobile.ObjectIndex, riders[2].steamID.m_SteamID), riders[2].steamID));
		Assert.Same(riders[2], snowmobile.DrivingPlayer);
	}
}
