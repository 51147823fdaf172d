/*
 * Builds small world systems from bare GameObjects and checks them without a full scene: weather
 * rotation and pools, subregions that switch weather, particles and ambient sound, chunk point
 * generation and placement, landmark spawn and removal, zipline ropes and restored landmark
 * creatures. Helpers set up hosting, difficulty values and singletons through Set, often on
 * objects created inactive so their fields are filled before activation, then activate them. Every
 * test starts from Engine.Fresh and steps time with Host.RunFrames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AzureSky;
using Xunit;
using static Engine;

public class WorldQuests2Tests
{
	/// <summary>
	/// Marks this process as host and installs a network, an id manager and a difficulty; the same
	/// value fills both entries of gameModeValues, so either index resolves to it. IsInNewGame is
	/// reset to false, and a test that needs it sets it afterwards.
	/// </summary>
	static void Hosting()
	{
		SetHost(true);
		new GameObject("Network").AddComponent<Raft_Network>();
		new GameObject("NetworkIDManager").AddComponent<NetworkIDManager>();
		SO_GameModeValue mode = ScriptableObject.CreateInstance<SO_GameModeValue>();
		Set(typeof(GameModeValueManager), "isSetup", true);
		Set(typeof(GameModeValueManager), "gameModeValues", new[] { mode, mode });
		Set(typeof(GameModeValueManager), "currentDifficulty", mode);
		GameManager.IsInNewGame = false;
	}

	// A scene GameManager that is never woken; it only says where the raft is (the origin).
	static void Raft()
	{
		// The object is made inactive before the component is added so GameManager does not start;
		// the singleton is set by reflection, and raftTransform is the object's own transform at
		// the origin.
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager gameManager = scene.AddComponent<GameManager>();
		gameManager.raftTransform = scene.transform;
		Set(typeof(SingletonGeneric<GameManager>), "singleton", gameManager);
	}

	static Weather Weather(string name, UniqueWeatherType type)
	{
		Weather weather = new GameObject(name).AddComponent<Weather>();
		weather.so_weather = ScriptableObject.CreateInstance<SO_Weather>();
		weather.so_weather.uniqueWeatherType = type;
		weather.so_weather.skyProfile = ScriptableObject.CreateInstance<AzureSkyProfile>();
		// A 0.01 s duration lets each weather run out almost at once, so a change can be seen
		// within a few dozen frames.
		Set(weather.so_weather, "weatherDuration", new Interval_Float(0.01f));
		return weather;
	}

	static WeatherPool Pool(WeatherPoolType type, params Weather[] weathers)
	{
		// Each weather becomes one RandomItem in the pool's randomizer, with nothing else set on
		// it.
		return new WeatherPool { poolType = type, randomizer = new Randomizer { items = weathers.Select(w => new RandomItem { obj = w }).ToArray() } };
	}

	static WeatherManager Weathers(Weather starting, params WeatherPool[] pools)
	{
		ComponentManager<AzureSkyController>.Value = new GameObject("Sky").AddComponent<AzureSkyController>();
		// The cached sky field and the static region and weather handlers are cleared so
		// references and listeners from earlier tests do not act in this one.
		Set(typeof(Weather), "azureSky", null);
		RegionManager.OnRegionUpdate = null;
		WeatherManager.OnWeatherChanged = null;
		GameObject go = new GameObject("Host");
		// The host and the manager are built inactive; the manager receives its starting weather
		// and pools before activation runs its startup, while the host component stays inactive.
		go.SetActive(false);
		ComponentManager<Network_Host>.Value = go.AddComponent<Network_Host>();
		go = new GameObject("WeatherManager");
		go.SetActive(false);
		WeatherManager manager = go.AddComponent<WeatherManager>();
		Set(manager, "startingWeather", starting);
		Set(manager, "weatherPools", pools.ToList());
		go.SetActive(true);
		return manager;
	}

	// A landmark region holding one subregion, both 10 m boxes around the origin.
	static Subregion Subregion()
	{
		GameObject regionGo = new GameObject("Region");
		regionGo.SetActive(false);
		Region region = regionGo.AddComponent<Region>();
		region.regionArea = regionGo.AddComponent<AreaZone>();
		GameObject subGo = new GameObject("Cave");
		subGo.transform.SetParent(regionGo.transform);
		Subregion subregion = subGo.AddComponent<Subregion>();
		subregion.regionArea = subGo.AddComponent<AreaZone>();
		region.subregions = new[] { subregion };
		regionGo.SetActive(true);
		new GameObject("RegionManager").AddComponent<RegionManager>();
		return subregion;
	}

	static Transform Camera()
	{
		Transform camera = new GameObject("Camera").transform;
		Set(typeof(Network_Player), "localPlayerCameraTransform", camera);
		return camera;
	}

	[Fact]
	public void WeatherStartsWithTheStartingWeatherAndDrawsAnotherWhenItsTimeRunsOut()
	{
		Engine.Fresh();
		Hosting();
		// IsInNewGame is true only for the first frame, when the manager starts; the starting
		// weather is expected to be calm and the sky to hold the profiles of both pool weathers.
		GameManager.IsInNewGame = true;
		Weather calm = Weather("Calm", UniqueWeatherType.Default);
		Weather rain = Weather("Rain", UniqueWeatherType.Rain);
		WeatherManager manager = Weathers(calm, Pool(WeatherPoolType.Default, calm, rain));
		List<Weather> changes = new List<Weather>();
		WeatherManager.OnWeatherChanged += w => changes.Add(w);
		AzureSkyController sky = ComponentManager<AzureSkyController>.Value;

		Host.RunFrames(1);
		GameManager.IsInNewGame = false;
		Assert.Same(calm, manager.GetCurrentWeather());
		Assert.Equal(2, sky.weatherProfileList.Count);
		// With each weather lasting 0.01 s, 31 more frames are expected to bring a second draw:
		// the changes read calm then rain, and the sky's current profile follows rain.
		Host.RunFrames(31);
		Assert.Equal(new[] { calm, rain }, changes);
		Assert.Same(rain.so_weather.skyProfile, sky.currentWeatherProfile);
	}

	[Fact]
	public void SubregionUnderThePlayerSwitchesTheWeatherPoolAndStopsParticles()
	{
		Engine.Fresh();
		Hosting();
		Weather calm = Weather("Calm", UniqueWeatherType.Default);
		Weather storm = Weather("Storm", UniqueWeatherType.Rain);
		// The cast only has to give a pool type other than Default, so the cave's pool can be told
		// apart.
		WeatherPoolType cavePool = (WeatherPoolType)1;
		WeatherManager manager = Weathers(calm, Pool(WeatherPoolType.Default, calm), Pool(cavePool, storm));
		Subregion cave = Subregion();
		cave.gameObject.AddComponent<SubRegionComponent_Weather>().weatherPoolType = cavePool;
		cave.gameObject.AddComponent<SubRegionComponent_NoWeatherParticle>();
		Transform camera = Camera();

		// The camera starts at the origin, inside the boxes, and 11 frames let the region manager
		// find the subregion; moving it to z 20 puts it outside, and 11 more frames bring the
		// pool, the particle flag and the weather back.
		Host.RunFrames(11);
		Assert.Equal(new[] { cave }, RegionManager.CurrentSubregions);
		Assert.True(WeatherManager.IsInNoWeatherParticleRegion);
		Assert.Same(storm, manager.GetCurrentWeather());
		camera.position = new Vector3(0f, 0f, 20f);
		Host.RunFrames(11);
		Assert.Empty(RegionManager.CurrentSubregions);
		Assert.False(WeatherManager.IsInNoWeatherParticleRegion);
		Assert.Same(calm, manager.GetCurrentWeather());
	}

	[Fact]
	public void AmbientSoundPlaysOnlyWhileThePlayerIsInASubregionOfItsType()
	{
		Engine.Fresh();
		// A handler left on OnRegionUpdate by another test is cleared first.
		RegionManager.OnRegionUpdate = null;
		new GameObject("Coroutines").AddComponent<CoroutineManager>();
		// initialized is reset so the new SoundManager sets itself up again; its emitters and
		// ambient entries are assigned while it is inactive.
		Set(typeof(SoundManager), "initialized", false);
		GameObject go = new GameObject("SoundManager");
		go.SetActive(false);
		SoundManager sound = go.AddComponent<SoundManager>();
		Set(sound, "eventEmitter_Ocean", go.AddComponent<FMODUnity.StudioEventEmitter>());
		StudioEventEmitterSustain_Ambient[] ambient = new StudioEventEmitterSustain_Ambient[2];
		for (int i = 0; i < 2; i++)
		{
			// Sound types are 1 and 2 (i + 1), so ambient[0] matches the cave's type 1 and
			// ambient[1] never does; the 0.1 s stop delay has to pass before the sound is expected
			// stopped once the camera leaves.
			ambient[i] = new StudioEventEmitterSustain_Ambient { eventEmitter = go.AddComponent<FMODUnity.StudioEventEmitter>(), soundType = (SubregionComponent_SoundType)(i + 1), sustainStopDelay = 0.1f };
			ambient[i].eventEmitter.Event = "event:/Ambient/" + i;
		}
		Set(sound, "ambientSounds", ambient);
		Set(sound, "ambientSnapshots", new SoundManagerSnaphshot_Ambient[0]);
		go.SetActive(true);
		Subregion cave = Subregion();
		cave.gameObject.AddComponent<SubregionComponent_Sound>().soundTypes.Add((SubregionComponent_SoundType)1);
		Transform camera = Camera();
		Host.RunFrames(1);
		// JoinGame is broadcast only after the first frame has run the components' startup.
		Helper.BroadCastToScene(SceneEvent.JoinGame);

		Host.RunFrames(11);
		Assert.True(ambient[0].eventEmitter.IsPlaying());
		Assert.False(ambient[1].eventEmitter.IsPlaying());
		camera.position = new Vector3(0f, 0f, 20f);
		Host.RunFrames(20);
		Assert.False(ambient[0].eventEmitter.IsPlaying());
	}

	/// <summary>
	/// Each rule asks for exactly 2 spawns per chunk and is registered under ChunkSpawnerRules/
	/// plus the type name; a type with no call here has no rule.
	/// </summary>
	static SO_ChunkSpawnRuleAsset Rule(ChunkPointType type, float overlapRadius)
	{
		SO_ChunkSpawnRuleAsset rule = ScriptableObject.CreateInstance<SO_ChunkSpawnRuleAsset>();
		Set(rule, "chunkPointType", type);
		Set(rule, "collisionOverlapRadius", overlapRadius);
		Set(rule, "spawnsPerChunk", new Interval_Int { minValue = 2, maxValue = 2 });
		Host.RegisterAsset("ChunkSpawnerRules/" + type, rule);
		return rule;
	}

	// The chunk manager of the main scene, 3x3 chunks with the middle one empty at start.
	static ChunkManager Chunks(params ChunkPointType[] spawnerTypes)
	{
		GameObject go = new GameObject("ChunkManager");
		go.SetActive(false);
		ChunkManager manager = go.AddComponent<ChunkManager>();
		// Both empty-at-start intervals are fixed to 1, which picks chunk (1, 1) of the grid as
		// the empty one.
		Set(manager, "emptyAtStartXInterval", new Interval_Int { minValue = 1, maxValue = 1 });
		Set(manager, "emptyAtStartYInterval", new Interval_Int { minValue = 1, maxValue = 1 });
		manager.checkExtraSpawners = new TimerEventer(1f);
		foreach (ChunkPointType type in spawnerTypes)
		{
			GameObject spawnerGo = new GameObject(type.ToString());
			spawnerGo.transform.SetParent(go.transform);
			ObjectSpawner_Chunk spawner = spawnerGo.AddComponent<ObjectSpawner_Chunk>();
			Set(spawner, "chunkPointType", type);
			manager.currentSpawners.Add(spawner);
		}
		go.SetActive(true);
		return manager;
	}

	[Fact]
	public void StartOfGameFillsEveryChunkButTheEmptyMiddleAndAddsALandmarkAhead()
	{
		Engine.Fresh();
		Hosting();
		Raft();
		Rule(ChunkPointType.Landmark_Small, 1f);
		ChunkManager manager = Chunks(ChunkPointType.Landmark_Small);

		manager.GenerateChunkDataStartOfGame();
		List<ChunkPoint> points = manager.GetAllChunkPointsList();
		// Eight filled chunks with 2 spawns each give 16 points, and the 17th is the landmark
		// ahead at (0, 0, 500); every point is expected 500 to 1500 m out on its larger axis.
		Assert.Equal(17, points.Count);
		Assert.Contains(points, p => p.worldPosition == new Vector3(0f, 0f, 500f));
		Assert.All(points, p => Assert.InRange(Mathf.Max(Mathf.Abs(p.worldPosition.x), Mathf.Abs(p.worldPosition.z)), 500f, 1500f));

		// Clearing a point type destroys and drops its points outside the safe zone, then the rest.
		int near = points.FindAll(p => p.worldPosition.DistanceXZ(Vector3.zero) < 1000f).Count;
		// The 1000 is the safe radius: points under 1000 m from the origin in XZ are kept, so the
		// count drops to exactly those near ones.
		manager.ClearChunkPoints(ChunkPointType.Landmark_Small, 1000u);
		Assert.Equal(near, manager.GetAllChunkPointsList().Count);
		Assert.All(manager.GetAllChunkPointsList(), p => Assert.False(p.IsCorrupt));
		// With no radius every point of the type goes, and the lookup for the type then returns
		// null rather than an empty list.
		manager.ClearChunkPoints(ChunkPointType.Landmark_Small);
		Assert.Null(manager.GetChunkPointsFromPointType(ChunkPointType.Landmark_Small));
	}

	[Fact]
	public void GenerationSkipsASpawnerWhosePointTypeHasNoRule()
	{
		Engine.Fresh();
		Hosting();
		Raft();
		Rule(ChunkPointType.Landmark_Small, 1f);
		// Landmark_Big has a spawner but no registered rule; the count stays at 17, the same as
		// with the small spawner alone.
		ChunkManager manager = Chunks(ChunkPointType.Landmark_Small, ChunkPointType.Landmark_Big);

		manager.GenerateChunkDataStartOfGame();
		Assert.Equal(17, manager.GetAllChunkPointsList().Count);
	}

	[Fact]
	public void ForcedPointIsPushedOutUntilItKeepsItsDistanceFromOtherTypes()
	{
		Engine.Fresh();
		Hosting();
		Raft();
		Rule(ChunkPointType.Landmark_Small, 100f);
		SO_ChunkSpawnRuleAsset big = Rule(ChunkPointType.Landmark_Big, 100f);
		// The big landmark is pinned at angle 0 and 1000 m from the raft, exactly where the small
		// point is placed at (0, 0, 1000), closer than its 300 m minimum.
		Set(big, "spawnAngle", new Interval_Float(0f));
		Set(big, "spawnDistanceFromRaft", new Interval_Float(1000f));
		Set(big, "spawnRules", new[] { new SO_ChunkSpawnRuleAsset.SpawnRule { otherPointType = ChunkPointType.Landmark_Small, minDistance = 300f } });
		ChunkManager manager = Chunks();
		manager.AddChunkPointCheat(ChunkPointType.Landmark_Small, new Vector3(0f, 0f, 1000f));

		ChunkPoint forced = manager.AddChunkPointForcibly(ChunkPointType.Landmark_Big);
		// It is expected 400 m past the small point, which meets the 300 m minimum, and its remove
		// distance at 1650 m, 250 m beyond its own distance from the raft.
		Assert.Equal(new Vector3(0f, 0f, 1400f), forced.worldPosition);
		Assert.Equal(1650f, forced.RemoveDistanceFromRaft, 2);
		Assert.Equal(2, manager.GetAllChunkPointsList().Count);
	}

	// Terrain points need raycasts, which the physics stand-in does not simulate: the treasure is buried
	// through the manager call GenerateTreasures makes.
	[Fact]
	public void SpawnedLandmarkBringsBackItsItemsAndRemovingItTakesItsTreasure()
	{
		Engine.Fresh();
		Hosting();
		// The chest prefab stays inactive, with treasure index 4, the index the landmark's
		// treasure is buried with below.
		GameObject chest = new GameObject("Chest");
		chest.SetActive(false);
		TreasurePoint chestPoint = chest.AddComponent<TreasurePoint>();
		chestPoint.uniqueTreasureIndex = 4;
		chestPoint.pickupNetworked = chest.AddComponent<PickupItem_Networked>();
		SO_TreasureLootSettings loot = ScriptableObject.CreateInstance<SO_TreasureLootSettings>();
		loot.lootTable.items = new[] { new RandomItem { obj = chestPoint } };
		Host.RegisterAsset("SO_TreasureLootSettings/Loot", loot);
		TreasurePointManager treasures = new GameObject("TreasurePointManager").AddComponent<TreasurePointManager>();
		GameObject island = new GameObject("Island");
		island.transform.position = new Vector3(300f, 0f, 0f);
		Landmark landmark = island.AddComponent<Landmark>();
		GameObject plank = new GameObject("Plank");
		plank.transform.SetParent(island.transform);
		plank.AddComponent<LandmarkItem_PickupItem>();
		plank.SetActive(false);
		Host.RunFrames(1);

		// OnSpawn is sent as a message and should mark the landmark spawned and activate its
		// inactive pickup child.
		island.SendMessage("OnSpawn");
		Assert.True(landmark.isSpawned && plank.activeSelf);
		// The position is local to the island: (5, 1, 0) under an island at (300, 0, 0) gives
		// (305, 1, 0) in the world.
		TreasurePoint buried = treasures.AddTreasurePointNetworked(island.transform, new Vector3(5f, 1f, 0f), 4);
		Assert.Equal(new Vector3(305f, 1f, 0f), buried.transform.position);
		Assert.True(buried.IsBuried);
		landmark.OnRemove();
		// One frame lets the destroyed treasure compare equal to null through Unity's overloaded
		// ==, and the manager's entry keyed by the island transform is gone too.
		Host.RunFrames(1);
		Assert.False(treasures.treasurePoints.ContainsKey(island.transform));
		Assert.True(buried == null);
	}

	[Fact]
	public void ZiplineBetweenTwoBasesIsMadeOnceSagsAndGoesWithItsBase()
	{
		Engine.Fresh();
		Hosting();
		MeshPath.PathConnections.Clear();
		GameObject prefab = new GameObject("Rope");
		MeshPath rope = prefab.AddComponent<MeshPath>();
		Set(rope, "meshFilter", prefab.AddComponent<MeshFilter>());
		Transform raft = new GameObject("Raft").transform;
		MeshPathBase[] bases = new MeshPathBase[2];
		// Two poles under one raft transform, with connect points 3 m high and 40 m apart along z.
		for (int i = 0; i < 2; i++)
		{
			bases[i] = new GameObject("Pole").AddComponent<MeshPathBase>();
			bases[i].transform.SetParent(raft);
			bases[i].connectPoint = new GameObject("Top").transform;
			bases[i].connectPoint.position = new Vector3(0f, 3f, 40f * i);
			bases[i].pathPrefab = rope;
		}

		Assert.True(MeshPath.CreateMeshPath(bases[0], bases[1], MeshPathBase.DefaultSlackSetting, false));
		// The reverse pair is refused because the connection already exists, and GetConnection
		// finds it with the bases swapped.
		Assert.False(MeshPath.CreateMeshPath(bases[1], bases[0], MeshPathBase.DefaultSlackSetting, false));
		MeshPath path = MeshPath.GetConnection(bases[1], bases[0]).path;
		Assert.Same(raft, path.transform.parent);
		// The rope has 21 points over 40 m: indices 0 and 20 sit on the two connect points and
		// index 10, the middle, hangs below 3 m with the default slack.
		Assert.Equal(21, path.points.Count);
		Assert.Equal(bases[0].connectPoint.position, path.GetWorldPointPositionFromIndex(0));
		Assert.Equal(bases[1].connectPoint.position, path.GetWorldPointPositionFromIndex(20));
		Assert.True(path.GetWorldPointPositionFromIndex(10).y < 3f);
		Assert.NotNull(path.GetComponent<MeshFilter>().sharedMesh);
		// Destroying one base and running two frames removes the connection and destroys the rope
		// object as well.
		Object.Destroy(bases[1].gameObject);
		Host.RunFrames(2);
		Assert.False(MeshPath.DoesConnectionExist(bases[0], bases[1]));
		Assert.True(path == null);
	}

	[Fact]
	public void LandmarkCreatureRestoredFromASaveKeepsItsSize()
	{
		Engine.Fresh();
		Hosting();
		// The InventoryParent tag and a GameManager singleton are set up before any entity is
		// created.
		new GameObject("InventoryParent").tag = "InventoryParent";
		Set(typeof(SingletonGeneric<GameManager>), "singleton", new GameObject("GameManager").AddComponent<GameManager>());
		GameObject prefab = new GameObject("Creature");
		prefab.SetActive(false);
		AI_NetworkBehaviour puffer = prefab.AddComponent<AI_NetworkBehaviour>();
		puffer.behaviourType = AI_NetworkBehaviourType.BirdPack;
		// The prefab's scale interval is fixed at 0.5, while the 2 passed at creation is the size
		// the restored creature must keep.
		puffer.localScaleInterval = new Interval_Float(0.5f);
		puffer.networkEntity = prefab.AddComponent<Network_Entity>();
		puffer.networkEntity.stat_health = prefab.AddComponent<Stat_Health>();
		GameObject hostGo = new GameObject("Entities");
		hostGo.SetActive(false);
		Network_Host_Entities entities = hostGo.AddComponent<Network_Host_Entities>();
		Set(entities, "AINetworkBehaviourPrefabs", new[] { puffer });
		hostGo.SetActive(true);
		ComponentManager<Network_Host_Entities>.Value = entities;
		LandmarkEntitySpawner spawner = new GameObject("Spawner").AddComponent<LandmarkEntitySpawner>();
		Host.RunFrames(1);
		AI_NetworkBehaviour saved = entities.CreateAINetworkBehaviour(AI_NetworkBehaviourType.BirdPack, Vector3.one, 2f, 10, 11, spawner);
		// The save holds the live creature's data; Restore builds a new creature from it, so after
		// 10 frames the spawner's behaviour is another object with size 2.
		RGD_LandmarkSpawner save = new RGD_LandmarkSpawner(spawner) { spawnedEntityData = new RGD_AI_NetworkBehaviour(saved) };

		spawner.Restore(save);
		Host.RunFrames(10);
		Assert.NotSame(saved, spawner.spawnedEntityBehaviour);
		Assert.Equal(2f, spawner.spawnedEntityBehaviour.scaledSize);
	}
}
