/*
 * Tests zipline riding, pipe grouping, the sprinkler and the battery charger. Small factories
 * build batteries, tanks, sounds, the player's zipline part and a straight sloping rope. Zipline
 * tests use the player setup from ItemsPlayer2Tests, while the sprinkler and charger run as the
 * host through HostPlayer. Time passes through Host.RunFrames, and the results are read from tank
 * amounts, battery uses and object state.
 */
using UnityEngine;
using Xunit;
using static BuildingRaft3Tests;
using static Engine;

// Zipline riding, pipe groups, the sprinkler and the battery charger.
public class BuildingRaft5Tests
{
	/// <summary>
	/// The name parameter lets one block carry two batteries, as the charger's left and right slots
	/// do.
	/// </summary>
	static Battery BatterySlot(GameObject parent, MonoBehaviour_ID_Network owner, string name)
	{
		Battery battery = SceneFile.Child(parent, name).AddComponent<Battery>();
		battery.itemEnabler = battery.gameObject.AddComponent<ItemObjectEnabler>();
		Set(battery, "networkBehaviourID", owner);
		return battery;
	}

	static void LoadBattery()
	{
		Item_Base battery = BuildingRaftTests.Item("Battery", 176);
		// A maximum of 20 uses leaves room for the charger to add uses without reaching the cap.
		battery.MaxUses = 20;
		BuildingRaftTests.LoadItems(battery);
	}

	static Tank Tank(GameObject parent, MonoBehaviour_ID_Network owner, float amount)
	{
		Tank tank = SceneFile.Child(parent, "Tank").AddComponent<Tank>();
		tank.maxCapacity = 10f;
		Set(tank, "networkBehaviourID", owner);
		// Sets the starting amount within the capacity of 10.
		tank.SetTankAmount(amount);
		return tank;
	}

	static StudioEventEmitterSustain Sound(GameObject go)
	{
		return new StudioEventEmitterSustain { eventEmitter = go.AddComponent<FMODUnity.StudioEventEmitter>() };
	}

	// The player prefab's zipline part, as a child of the player.
	static ZiplinePlayer Rider(Network_Player player)
	{
		player.playerPivot = SceneFile.Child(player.gameObject, "Pivot").transform;
		// Mouse look scripts on the pivot and the camera are wired into the player script for the
		// zipline to use.
		player.PlayerScript.mouseLookYScript = player.playerPivot.gameObject.AddComponent<MouseLook>();
		player.PlayerScript.mouseLookYCameraScript = player.CameraTransform.gameObject.AddComponent<MouseLook>();
		GameObject go = SceneFile.Child(player.gameObject, "Zipline", false);
		ZiplinePlayer zipline = go.AddComponent<ZiplinePlayer>();
		zipline.buildZiplineRenderer = go.AddComponent<LineRenderer>();
		Set(zipline, "attachPlayerScript", go.AddComponent<AttachPlayer>());
		Set(zipline, "ziplineTool", SceneFile.Child(go, "Tool"));
		Set(zipline, "ziplineToolEletric", SceneFile.Child(go, "ToolElectric"));
		Set(zipline, "ziplineToolPivot", SceneFile.Child(go, "ToolPivot").transform);
		Set(zipline, "ziplineElectricToolPivot", SceneFile.Child(go, "ElectricPivot").transform);
		// Zipline speed is given as an interval from 2 to 10, and slack as one from 0 to 1.
		Set(zipline, "ziplineSpeedAcceleration", new Interval_Float(2f, 10f));
		Set(zipline, "ziplineSlackInterval", new Interval_Float(0f, 1f));
		Set(zipline, "eventEmitter_Zipline", Sound(go));
		Set(zipline, "eventEmitter_ZiplineMotor", go.AddComponent<FMODUnity.StudioEventEmitter>());
		Set(zipline, "particles_TP", go.AddComponent<ParticleSystem>());
		Set(zipline, "particles_FP", SceneFile.Child(go, "ParticlesFP").AddComponent<ParticleSystem>());
		Set(zipline, "particleEmissionCurve", new AnimationCurve());
		Set(player, "ziplinePlayer", zipline);
		// The zipline object is activated only after all of its fields are wired.
		go.SetActive(true);
		return zipline;
	}

	static MeshPath_Zipline Rope()
	{
		MeshPath_Zipline rope = SceneFile.Root("Rope").AddComponent<MeshPath_Zipline>();
		// Eleven points from (0, 10) to (20, 0), so the rope falls half a unit for each unit along
		// x: y = 10 - x/2. At x = 4, for example, y = 8.
		for (int i = 0; i <= 10; i++)
		{
			rope.points.Add(new Vector3(i * 2f, 10f - i, 0f));
		}
		rope.gameObject.SetActive(true);
		return rope;
	}

	// A local player on the zipline tool rides down a sloping rope under gravity and lets go on Jump.
	[Fact]
	public void PlayerSlidesDownTheZiplineAndJumpsOff()
	{
		Engine.Fresh();
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		ItemsPlayer2Tests.GameMode();
		MyInput.Keybinds["Jump"] = new Keybind("Jump", KeyCode.Space);
		MyInput.Keybinds["Cancel"] = new Keybind("Cancel", KeyCode.Escape);
		MyInput.Keybinds["Walk"] = new Keybind("Walk", KeyCode.None);
		ZiplinePlayer zipline = Rider(player);
		MeshPath_Zipline rope = Rope();
		player.transform.position = new Vector3(0f, 10f, 0f);
		// The player starts at the rope's top point, facing +x, which is down the slope.
		player.playerPivot.forward = Vector3.right;
		Host.RunFrames(1);

		Assert.True(zipline.AttachToZipline(rope));
		// A second attach while already riding is refused.
		Assert.False(zipline.AttachToZipline(rope));
		Host.RunFrames(50);
		Vector3 position = player.transform.position;
		Assert.True(position.x > 2f);
		// The player stays on the rope line, so y follows 10 - x/2 from the current x.
		Assert.Equal(10f - position.x / 2f, position.y, 2);

		Host.SetKey(KeyCode.Space, true);
		Host.RunFrames(1);
		Assert.False(zipline.IsAttachedToZipline);
		// Letting go with Jump carries the forward ride speed into the controller's external
		// velocity.
		Assert.True(player.PersonController.externalVelocity.x > 0f);
	}

	// Another player riding with the plain tool is shown holding only that tool, and his spray stops when he lets go.
	[Fact]
	public void RemoteRiderShowsOnlyHisToolAndStopsItsSprayOnDetach()
	{
		Engine.Fresh();
		Network_Player player = ItemsPlayer2Tests.LocalPlayer(false);
		// A non-local player needs a movement delta tracker while riding.
		Set(player, "movementDeltaTracker", player.gameObject.AddComponent<MovementDeltaTracker>());
		ZiplinePlayer zipline = Rider(player);
		Host.RunFrames(1);

		Assert.True(zipline.AttachToZipline(Rope(), 0));
		Host.RunFrames(2);
		GameObject tool = zipline.transform.Find("Tool").gameObject;
		GameObject electric = zipline.transform.Find("ToolElectric").gameObject;
		Assert.True(tool.activeSelf);
		Assert.False(electric.activeSelf);

		zipline.DetachFromCurrentZiplineClient();
		Host.RunFrames(1);
		Assert.False(tool.activeSelf || electric.activeSelf || zipline.IsAttachedToZipline);
		// The third-person spray particles are stopped as well when he detaches.
		Assert.False(zipline.GetComponent<ParticleSystem>().isPlaying);
	}

	// A pipe laid between two runs joins them into one group that offers the sockets of both.
	[Fact]
	public void PipeBetweenTwoRunsJoinsThemIntoOneGroupWithTheirSockets()
	{
		Engine.Fresh();
		// Sets the static locked build pivot, which BlockCreator keeps between tests.
		Set(typeof(BlockCreator), "lockedBuildPivot", new GameObject("LockedPivot").transform);
		// Sending LeaveGame puts the pipe group manager in its left-game state before this test
		// places pipes.
		new GameObject("PipeGroupManager").AddComponent<PipeGroupManager>().OnSceneEvent(SceneEvent.LeaveGame);
		Pipe[] pipes = new Pipe[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject go = new GameObject("Pipe" + i);
			// Pipes are 1.5 apart along x, so the two ends, 3 apart, don't touch until the middle
			// one is placed.
			go.transform.position = new Vector3(i * 1.5f, 0f, 0f);
			pipes[i] = i == 1 ? go.AddComponent<Pipe>() : go.AddComponent<PipeSocket_Tank>();
			if (i != 1)
			{
				((PipeSocket)pipes[i]).socketType = PipeSocketType.Output_Water;
			}
		}
		pipes[0].OnPipePlaced();
		pipes[2].OnPipePlaced();
		// Placed alone, the two end sockets form separate groups.
		Assert.NotSame(pipes[0].pipeGroup, pipes[2].pipeGroup);

		pipes[1].OnPipePlaced();
		PipeGroup group = pipes[1].pipeGroup;
		Assert.Same(group, pipes[0].pipeGroup);
		Assert.Same(group, pipes[2].pipeGroup);
		Assert.Equal(2, group.GetSocketsFromType<PipeSocket_Tank>(PipeSocketType.Output_Water).Count);
		// Asking for a socket type the group lacks returns null, not an empty list.
		Assert.Null(group.GetSocketsFromType<PipeSocket_Tank>(PipeSocketType.Input_Water));
	}

	// A pipe block with two plain pipes drops its on/off colliders once, not at the first pipe and then reads them at the second.
	[Fact]
	public void PipeBlockWithTwoPlainPipesDropsItsOnOffColliderOnce()
	{
		Engine.Fresh();
		HostPlayer();
		GameObject go = SceneFile.Root("PipeBlock");
		Block_Pipe block = go.AddComponent<Block_Pipe>();
		GameObject onoff = SceneFile.Child(go, "OnOff");
		block.onoffColliders = new Collider[] { onoff.AddComponent<BoxCollider>() };
		Set(block, "pipeBitmaskConnections", new[]
		{
			new Block_PipeBitmask { pipe = SceneFile.Child(go, "PipeA").AddComponent<Pipe>() },
			new Block_PipeBitmask { pipe = SceneFile.Child(go, "PipeB").AddComponent<Pipe>() }
		});
		go.SetActive(true);

		block.OnFinishedPlacement();
		Host.RunFrames(1);
		// Unity's == reports a destroyed object as null. The frame that has run lets the deferred
		// destroy of the collider's object take effect.
		Assert.True(onoff == null);
	}

	// The sprinkler waters the dry plot in reach once it has water and charge, paying for it from both.
	[Fact]
	public void SprinklerWatersADryPlotInReachFromItsTankAndBattery()
	{
		Engine.Fresh();
		Network_Player host = HostPlayer();
		LoadBattery();
		PlantManager plants = SceneFile.Child(host.gameObject, "PlantManager").AddComponent<PlantManager>();
		typeof(Network_Player).GetProperty("PlantManager").SetValue(host, plants);
		// The particle manager's static pool is set because the sprinkler's spray goes through it.
		Set(typeof(ParticleManager), "poolManager", new GameObject("Pools").AddComponent<PoolManager>());
		GameObject go = SceneFile.Root("Sprinkler");
		Sprinkler sprinkler = go.AddComponent<Sprinkler>();
		sprinkler.battery = BatterySlot(go, sprinkler, "Battery");
		sprinkler.waterTank = Tank(go, sprinkler, 0f);
		Set(sprinkler, "findGrassPlotCenterPoint", go.transform);
		Set(sprinkler, "waterInterval", 1f);
		Set(sprinkler, "batteryUsesPerPlot", 1);
		Set(sprinkler, "waterUsesPerPlot", 2);
		// A mask of ~0 covers every layer, so the plot's collider is found by any layer check.
		Set(sprinkler, "waterableLayer", (LayerMask)~0);
		Set(sprinkler, "waterParticles", go.AddComponent<ParticleSystem>());
		Set(sprinkler, "sprayInterval", new Interval_Float(0.1f));
		go.SetActive(true);
		sprinkler.OnBlockPlaced();

		GameObject plotGo = SceneFile.Root("Cropplot");
		plotGo.transform.position = new Vector3(1.5f, 0f, 0f);
		// The plot has a collider so the sprinkler's search around its centre point can find it.
		plotGo.AddComponent<BoxCollider>();
		Cropplot plot = plotGo.AddComponent<Cropplot>();
		plot.plantationSlots.Add(new PlantationSlot { transform = SceneFile.Child(plotGo, "Slot").transform });
		plotGo.SetActive(true);
		Plant plant = SceneFile.Root("Potato").AddComponent<Plant>();
		plant.item = BuildingRaftTests.Item("Seed_Potato", 20);
		plant.pickupComponent = plant.gameObject.AddComponent<PickupItem>();
		plant.pickupComponent.networkID = plant.gameObject.AddComponent<PickupItem_Networked>();
		Assert.True(plants.PlantSeed(plot, plant, 77, false, false));

		sprinkler.battery.Insert(null, 5);
		Host.RunFrames(250);
		// With charge but an empty tank, the plot stays dry.
		Assert.True(plot.SlotsNeedWater());
		sprinkler.waterTank.SetTankAmount(5f);
		Host.RunFrames(250);
		Assert.False(plot.SlotsNeedWater());
		// One watering takes waterUsesPerPlot 2 from 5 water, leaving 3, and batteryUsesPerPlot 1
		// from 5 uses, leaving 4.
		Assert.Equal(3f, sprinkler.waterTank.CurrentTankAmount);
		Assert.Equal(4, sprinkler.battery.BatteryUses);
	}

	// Each charge tick with fuel in the tank adds chargePerFuelTick uses to an inserted battery and burns one fuel.
	[Fact]
	public void BatteryChargerRechargesOnlyWhileItsTankHasFuel()
	{
		Engine.Fresh();
		HostPlayer();
		LoadBattery();
		GameObject go = SceneFile.Root("Charger");
		BatteryCharger charger = go.AddComponent<BatteryCharger>();
		charger.batteryL = BatterySlot(go, charger, "Left");
		charger.batteryR = BatterySlot(go, charger, "Right");
		charger.fuelTank = Tank(go, charger, 1f);
		charger.animator = go.AddComponent<Animator>();
		charger.smokeParticles = go.AddComponent<ParticleSystem>();
		Set(charger, "eventEmitter_charging", Sound(go));
		// A trigger rate of 1 makes charge ticks frequent enough to fall within 60 frames.
		charger.chargeTriggerRate = 1f;
		go.SetActive(true);
		charger.OnBlockPlaced();

		charger.batteryL.Insert(null, 2);
		Host.RunFrames(60);
		// One fuel unit took the battery from 2 to 6 uses, and the tank is now empty.
		Assert.Equal(6, charger.batteryL.BatteryUses);
		Assert.Equal(0f, charger.fuelTank.CurrentTankAmount);
		Host.RunFrames(60);
		// With the tank empty, another 60 frames add nothing.
		Assert.Equal(6, charger.batteryL.BatteryUses);
	}
}
