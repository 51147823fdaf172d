/*
 * Host-side tests for four raft stations: an extractor moving liquid from a processing tank into a
 * small output tank, a receiver that has signal only when its antennas sit at the right distance
 * and height, beds that decide sleep hours and the respawn bed, and a bird's nest answering a
 * guest's egg messages. Each test starts with Engine.Fresh and then HostNetwork, builds its
 * objects under scene roots, wires the members they need through Set, and activates the station
 * with SetActive(true) before checking it. Frames advance through Host.RunFrames, so each tank and
 * bed check follows a fixed count of frames.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.AzureSky;
using Xunit;
using static Engine;

// More stations on the raft: extractors, receiver antennas, beds and bird's nests, run as the host.
public class BuildingRaft2Tests
{
	/// <summary>
	/// Marks this run as host, adds a NetworkIDManager and one Player whose Raft_Network sits on
	/// the Network root, and registers both in ComponentManager as the current instances; the
	/// network is returned so a test can add remote users to it.
	/// </summary>
	static Raft_Network HostNetwork()
	{
		SetHost(true);
		new GameObject("NetworkManagers").AddComponent<NetworkIDManager>();
		Network_Player player = new GameObject("Player").AddComponent<Network_Player>();
		player.Network = SceneFile.Root("Network").AddComponent<Raft_Network>();
		ComponentManager<Network_Player>.Value = player;
		ComponentManager<Raft_Network>.Value = player.Network;
		return player.Network;
	}

	/// <summary>
	/// Each tank gets the given tankID under parent and a capacity of 20; the extractor test lowers
	/// its output tank to 1 afterwards.
	/// </summary>
	static Tank Tank(GameObject parent, int id)
	{
		Tank tank = SceneFile.Child(parent, "Tank" + id).AddComponent<Tank>();
		tank.tankID = id;
		tank.maxCapacity = 20f;
		return tank;
	}

	[Fact]
	public void ExtractorTurnsProcessingTankIntoHarvestableOutput()
	{
		Engine.Fresh();
		HostNetwork();
		GameObject go = SceneFile.Root("Extractor");
		Placeable_Extractor extractor = go.AddComponent<Placeable_Extractor>();
		extractor.processingTank = Tank(go, 0);
		extractor.outputTank = Tank(go, 1);
		extractor.outputTank.harvestSetting = global::Tank.HarvestSetting.FULL;
		extractor.outputTank.maxCapacity = 1f;
		extractor.outputButton = SceneFile.Child(go, "Button").AddComponent<BlockButton>();
		BoxCollider output = go.AddComponent<BoxCollider>();
		Set(extractor, "outputCollider", output);
		go.SetActive(true);
		go.AddComponent<Block>().OnFinishedPlacement();
		// Right after placement, with both tanks empty, the output collider must be off.
		Assert.False(output.enabled);

		// Fifteen units go into the processing tank; after 51 frames the test expects 5 left
		// there, the output tank at its full capacity of 1, and the output collider on.
		extractor.processingTank.ModifyTank(null, 15f);
		Host.RunFrames(51);
		Assert.Equal(5f, extractor.processingTank.CurrentTankAmount);
		Assert.Equal(1f, extractor.outputTank.CurrentTankAmount);
		Assert.True(output.enabled);
		// While the output tank stays full at 1, another 100 frames must leave the processing tank
		// at 5.
		Host.RunFrames(100);
		Assert.Equal(5f, extractor.processingTank.CurrentTankAmount);

		// Pressing the output button empties the output tank to 0 and turns the collider off
		// again.
		extractor.outputButton.ButtonPress_Fake();
		Assert.Equal(0f, extractor.outputTank.CurrentTankAmount);
		Assert.False(output.enabled);
	}

	/// <summary>
	/// Places an antenna at position, gives it a Rope on a Wire child as its wire, activates it and
	/// returns the component.
	/// </summary>
	static Reciever_Antenna Antenna(Vector3 position)
	{
		GameObject go = SceneFile.Root("Antenna");
		go.transform.position = position;
		Set(go.AddComponent<Reciever_Antenna>(), "wire", SceneFile.Child(go, "Wire").AddComponent<Rope>());
		go.SetActive(true);
		return go.GetComponent<Reciever_Antenna>();
	}

	[Fact]
	public void RecieverHasSignalOnlyWithAllAntennasSpreadAtItsAltitude()
	{
		Engine.Fresh();
		HostNetwork();
		GameObject go = SceneFile.Root("Reciever");
		go.transform.position = new Vector3(0f, 3f, 0f);
		Reciever reciever = go.AddComponent<Reciever>();
		Battery battery = SceneFile.Child(go, "Battery").AddComponent<Battery>();
		battery.itemEnabler = battery.gameObject.AddComponent<ItemObjectEnabler>();
		Set(reciever, "canvasSection", SceneFile.Child(go, "Canvas"));
		Set(reciever, "altitudeSection", SceneFile.Child(go, "Altitude"));
		// Two antennas are required, with requiredAntennaDistance spanning 2 to 10.
		Set(reciever, "antennasRequired", 2);
		Set(reciever, "requiredAntennaDistance", new Interval_Float(2f, 10f));
		// Each panel gets a child object for each of its seven error and status fields.
		AntennaPanel[] panels = { SceneFile.Child(go, "Panel0").AddComponent<AntennaPanel>(), SceneFile.Child(go, "Panel1").AddComponent<AntennaPanel>() };
		foreach (AntennaPanel panel in panels)
		{
			foreach (string field in new[] { "error_CloseToReciever", "error_FarAwayFromReciever", "error_CloseToOtherAntenna", "error_WrongAltitude", "error_notConnected", "errorImage", "checkboxImage" })
			{
				Set(panel, field, SceneFile.Child(panel.gameObject, field));
			}
		}
		Set(reciever, "antennaPanels", panels);
		foreach (string button in new[] { "button_Cycle", "button_Up", "button_Down" })
		{
			Set(reciever, button, SceneFile.Child(go, button).AddComponent<BlockButton>());
		}
		// Two sockets, both the receiver's own transform, matching antennasRequired of 2.
		reciever.sockets = new[] { go.transform, go.transform };
		go.SetActive(true);

		// With the receiver at (0, 3, 0), the first antenna is 4 away at the same height and the
		// second about 4.03 away and 0.5 higher, both inside 2 to 10; one antenna alone gives no
		// signal, the second brings signal and fills the receiver.
		Reciever_Antenna first = Antenna(new Vector3(4f, 3f, 0f));
		Reciever_Antenna second = Antenna(new Vector3(0f, 3.5f, 4f));
		Assert.True(first.ConnectToReciever(reciever));
		Assert.False(reciever.hasSignal);
		Assert.True(second.ConnectToReciever(reciever));
		Assert.True(reciever.hasSignal && reciever.HasMaxAntennas());

		// Too close to the receiver: the antenna stays connected but gives no signal.
		second.transform.position = new Vector3(0f, 3f, 1f);
		// At (0, 3, 1) the second antenna is 1 unit away, under the minimum of 2, so a fresh
		// CheckSignal must flag it and drop the signal.
		reciever.CheckSignal();
		Assert.True(second.ConnectedToReciever && second.toCloseToReciever);
		Assert.False(reciever.hasSignal);

		// A full receiver refuses another antenna, which stays free to find one.
		Reciever_Antenna third = Antenna(new Vector3(-4f, 3f, 0f));
		// The third antenna is also 4 away, so the refusal comes from the two antennas already
		// connected, not from distance.
		Assert.False(third.ConnectToReciever(reciever));
		Assert.False(third.ConnectedToReciever);
	}

	[Fact]
	public void BedTimeSpansMidnightAndRespawnPicksTheClosestPlacedBed()
	{
		Engine.Fresh();
		HostNetwork();
		GameObject respawn = new GameObject("RespawnBed");
		respawn.tag = "RespawnPointBed";
		Bed respawnBed = respawn.AddComponent<Bed>();
		AzureSkyController sky = new GameObject("Sky").AddComponent<AzureSkyController>();
		ComponentManager<AzureSkyController>.Value = sky;
		GameObject go = SceneFile.Root("BedManager");
		BedManager manager = go.AddComponent<BedManager>();
		manager.canSleepAfterTime = 20f;
		manager.wakeUpTime = 6f;
		go.SetActive(true);
		Host.RunFrames(1);

		// Sleep is allowed from hour 20 until hour 6: hours 23 and 3 fall inside that span across
		// midnight, 7 does not.
		sky.timeOfDay.hour = 23f;
		Assert.True(BedManager.BedTime());
		sky.timeOfDay.hour = 3f;
		Assert.True(BedManager.BedTime());
		sky.timeOfDay.hour = 7f;
		Assert.False(BedManager.BedTime());

		Network_Player player = ComponentManager<Network_Player>.Value;
		// With no placed bed yet, the bed tagged RespawnPointBed is the answer.
		Assert.Same(respawnBed, BedManager.FindClosestBedToPlayer(player));
		Bed near = new GameObject("Bed").AddComponent<Bed>();
		Bed far = new GameObject("Bed").AddComponent<Bed>();
		near.transform.position = new Vector3(2f, 0f, 0f);
		far.transform.position = new Vector3(9f, 0f, 0f);
		// Far is placed first, so the next check shows that distance, x=2 against x=9, decides
		// rather than order of placement.
		far.OnFinishedPlacement();
		near.OnFinishedPlacement();
		Assert.Same(near, BedManager.FindClosestBedToPlayer(player));
		// Once near is destroyed and a frame has run, far becomes the closest.
		Object.Destroy(near.gameObject);
		Host.RunFrames(1);
		Assert.Same(far, BedManager.FindClosestBedToPlayer(player));
		// Far is destroyed as well, so the test ends with no placed bed.
		Object.Destroy(far.gameObject);
		Host.RunFrames(1);
	}

	[Fact]
	public void BirdsNestGivesOneEggPerPickup()
	{
		Engine.Fresh();
		Raft_Network network = HostNetwork();
		// A guest registered in remoteUsers under a fixed Steam ID sends every message below.
		CSteamID guestID = new CSteamID(76561198000000007UL);
		Network_Player guest = new GameObject("Guest").AddComponent<Network_Player>();
		network.remoteUsers.Add(guestID, guest);
		GameObject go = SceneFile.Root("Nest");
		BirdsNest nest = go.AddComponent<BirdsNest>();
		nest.eggs = new[] { SceneFile.Child(go, "Egg0"), SceneFile.Child(go, "Egg1") };
		nest.feathers = new[] { SceneFile.Child(go, "Feather") };
		go.SetActive(true);
		nest.LayFeather(0);
		go.AddComponent<Block>().OnFinishedPlacement();

		// The guest's lay message brings the nest to 2 eggs.
		Assert.True(nest.Deserialize(new Message_Birdnest_Lay(Messages.BirdsNest_LayEgg, nest, 2), guestID));
		Assert.Equal(2, nest.EggCount);
		Message_NetworkBehaviour_SteamID pickup = new Message_NetworkBehaviour_SteamID(Messages.BirdsNest_PickupEgg, nest, guestID);
		// One pickup takes one egg, 2 to 1, and the nest still counts as occupied.
		Assert.True(nest.Deserialize(pickup, guestID));
		Assert.Equal(1, nest.EggCount);
		Assert.True(nest.Occuppied);
		// A feather pickup from the same guest must be refused, with Deserialize returning false.
		Assert.False(nest.Deserialize(new Message_NetworkBehaviour_SteamID(Messages.BirdsNest_PickupFeather, nest, guestID), guestID));
	}
}
