/*
 * Checks creature behaviour and creature damage on the host: damage boxes and damage areas, the
 * shark's raft-biting and swimmer-attack states, spawning creatures from prefabs, the bear's
 * choice of attack, and seagull spawning. HostGame puts one SO_GameModeValue into
 * GameModeValueManager's private fields and returns it, so a fact can change a multiplier and see
 * it applied to damage. Player, Swimmer, Animal, State and the other helpers build inactive
 * objects and wire them before activation. Every player is registered in the shared Raft_Network's
 * remoteUsers, which is how creatures find targets. Time passes through Host.RunFrames, and the
 * counts here fit 50 frames a second: a 0.5 s tick is 25 frames.
 */
using UnityEngine;
using Xunit;
using static Engine;

public class Creatures2Tests
{
	// The host's session (network, id manager, host and entity host) with the game mode set; returns the mode.
	internal static SO_GameModeValue HostGame()
	{
		SetHost(true);
		// Landmarks are marked as loaded, so code that waits for them does not hold the session
		// back.
		Raft_Network.IsAllLandmarksLoaded = true;
		SO_GameModeValue mode = ScriptableObject.CreateInstance<SO_GameModeValue>();
		Set(typeof(GameModeValueManager), "isSetup", true);
		// Both entries in the mode array are the same asset, and it is also the current
		// difficulty, so every mode lookup returns the object the fact changes.
		Set(typeof(GameModeValueManager), "gameModeValues", new[] { mode, mode });
		Set(typeof(GameModeValueManager), "currentDifficulty", mode);
		// God mode is switched off, so player damage is applied.
		Cheat.UseGodMode = false;
		GameObject managers = new GameObject("NetworkManagers");
		// The managers' object is inactive while its components are added and wired. Unity does
		// not run their Awake until the object becomes active, and here it stays inactive.
		managers.SetActive(false);
		ComponentManager<NetworkIDManager>.Value = managers.AddComponent<NetworkIDManager>();
		Raft_Network network = managers.AddComponent<Raft_Network>();
		ComponentManager<Raft_Network>.Value = network;
		Network_Host host = managers.AddComponent<Network_Host>();
		ComponentManager<Network_Host>.Value = host;
		ComponentManager<Network_Host_Entities>.Value = managers.AddComponent<Network_Host_Entities>();
		Set(host, "network", network);
		// The host component and the network are wired to each other, in both directions.
		network.hostNetwork = host;
		return mode;
	}

	// A player in the session (its object stays inactive, so only its stats take part).
	internal static Network_Player Player(bool local, Vector3 position)
	{
		GameObject go = new GameObject(local ? "Player" : "Guest");
		// Only the player object stays inactive. Its health lives on a separate, active "Stats"
		// object.
		go.SetActive(false);
		go.tag = "Player";
		go.transform.position = position;
		Network_Player player = go.AddComponent<Network_Player>();
		PlayerStats stats = go.AddComponent<PlayerStats>();
		Set(player, "isLocalPlayer", local);
		Set(player, "playerScript", go.AddComponent<Player>());
		Set(player, "stats", stats);
		Set(stats, "playerNetwork", player);
		Set(stats, "eventEmitter_Damaged", go.AddComponent<FMODUnity.StudioEventEmitter>());
		stats.entityType = EntityType.Player;
		GameObject statObjects = new GameObject("Stats");
		stats.stat_health = statObjects.AddComponent<Stat_Health>();
		stats.stat_BonusHealth = new GameObject("Bonus").AddComponent<Stat_Health>();
		// Bonus health and its target are zeroed, so all damage comes off stat_health, which
		// starts at 100.
		stats.stat_BonusHealth.Value = 0f;
		stats.stat_BonusHealth.statTarget.Value = 0f;
		// The key is the current count plus one, so players get the ids 1, 2 and so on in order of
		// creation. The local player is registered here too.
		ComponentManager<Raft_Network>.Value.remoteUsers[new Steamworks.CSteamID((ulong)ComponentManager<Raft_Network>.Value.remoteUsers.Count + 1)] = player;
		return player;
	}

	static BoxCollider Box(GameObject go)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		// A trigger collider, so contact reaches the OnTriggerEnter handlers rather than causing a
		// physical collision.
		box.isTrigger = true;
		return box;
	}

	[Fact]
	public void DamageBoxHitsOnlyTheLocalPlayerOnceScaledByDifficultyUntilReset()
	{
		Engine.Fresh();
		SO_GameModeValue mode = HostGame();
		mode.boarVariables.damageMultiplier = 1.25f;
		Network_Player local = Player(true, Vector3.zero);
		Network_Player guest = Player(false, Vector3.zero);
		GameObject horn = new GameObject("Horn");
		horn.SetActive(false);
		DamageBox box = horn.AddComponent<DamageBox>();
		// The private fields are written while the object is inactive, so they are in place before
		// DamageBox starts.
		Set(box, "colliders", new Collider[] { Box(horn) });
		Set(box, "damage", 10);
		Set(box, "entityType", EntityType.None);
		Set(box, "aiTypeBase", AI_NetworkBehaviourType.Boar);
		Set(box, "resetCanDamageTime", 1f);
		int reported = 0;
		box.OnDamage += p => reported++;
		horn.SetActive(true);
		// 300 frames run before any contact. This wait is longer than the 1 s reset time, so the
		// box can deal damage when the first contact comes.
		Host.RunFrames(300);

		// SendMessage calls the box's OnTriggerEnter directly with the guest's collider. A guest
		// is not hurt by this box.
		horn.SendMessage("OnTriggerEnter", Box(guest.gameObject));
		Assert.Equal(100f, guest.Stats.stat_health.Value);
		Collider body = Box(local.gameObject);
		horn.SendMessage("OnTriggerEnter", body);
		horn.SendMessage("OnTriggerEnter", body);
		// The two contacts in a row hit only once. Each hit takes 13, from 10 damage × 1.25: 100 →
		// 87.
		Assert.Equal(87f, local.Stats.stat_health.Value);
		Assert.Equal(1, reported);
		// 51 frames is just over the 1 s resetCanDamageTime, so the next contact hits again: 87 →
		// 74.
		Host.RunFrames(51);
		horn.SendMessage("OnTriggerEnter", body);
		Assert.Equal(74f, local.Stats.stat_health.Value);
	}

	[Fact]
	public void DamageAreaTickHurtsPlayersInsideOnEnterAndEveryIntervalUntilTheyLeave()
	{
		Engine.Fresh();
		SO_GameModeValue mode = HostGame();
		mode.specialEffectsVariables.damageAreaMultiplier = 1.5f;
		Network_Player inside = Player(false, new Vector3(1f, 0f, 0f));
		Network_Player outside = Player(false, new Vector3(20f, 0f, 0f));
		GameObject zone = new GameObject("AcidPool");
		zone.SetActive(false);
		DamageArea_Tick area = zone.AddComponent<DamageArea_Tick>();
		Set(area, "tickInterval", 0.5f);
		zone.SetActive(true);

		Host.RunFrames(1);
		// The player inside is hit on entering, after one frame. With a 1.5 multiplier each tick
		// takes 15: 100 → 85.
		Assert.Equal(85f, inside.Stats.stat_health.Value);
		Host.RunFrames(25);
		// 25 more frames is the 0.5 s interval, which gives the next tick: 85 → 70. The player at
		// x = 20 is never hit.
		Assert.Equal(70f, inside.Stats.stat_health.Value);
		Assert.Equal(100f, outside.Stats.stat_health.Value);
		inside.transform.position = new Vector3(20f, 0f, 0f);
		Host.RunFrames(50);
		// Once moved out to x = 20, the player takes no more ticks over 50 frames.
		Assert.Equal(70f, inside.Stats.stat_health.Value);
	}

	// A shark as its prefab is made (host, Peaceful so only the state under test acts), by a raft pivot at the origin.
	static AI_StateMachine_Shark Shark(Vector3 position)
	{
		HostGame().gameMode = GameMode.Peaceful;
		// The static network field of BlockCreator is nulled, so block code in these facts does
		// not reach a network left by an earlier fact.
		Set(typeof(BlockCreator), "network", null);
		// The RaftBounds is registered through ComponentManager. Foundation adds its blocks to
		// this instance, so Shark must run first.
		ComponentManager<RaftBounds>.Value = Scene().gameObject.AddComponent<RaftBounds>();
		AI_StateMachine_Shark shark = Animal<AI_StateMachine_Shark>(position);
		GameObject root = shark.gameObject;
		Set(root.GetComponent<AI_Movement>(), "settings", new BoidSettings { rotationSpeed = 360f });
		root.AddComponent<Rigidbody>();
		Set(shark, "sharkRenderer", root.AddComponent<MeshRenderer>());
		shark.newBiteSound = new StudioEventEmitterSustain { eventEmitter = root.AddComponent<FMODUnity.StudioEventEmitter>() };
		shark.soundemitter_idle = root.AddComponent<FMODUnity.StudioEventEmitter>();
		// The three states the shark can switch to are children of its root, created through
		// State.
		shark.circulationSurfaceState = State<AI_State>(root, "CirculateSurface");
		shark.diveState = State<AI_State>(root, "Dive");
		shark.biteRaftState = State<AI_State_Attack_Block_Shark>(root, "BiteRaft");
		return shark;
	}

	// An animal's root as its prefab holds it (inactive until wired): movement, animator, health, network behaviour.
	internal static T Animal<T>(Vector3 position) where T : AI_StateMachine_Animal
	{
		GameObject root = new GameObject(typeof(T).Name);
		root.SetActive(false);
		root.transform.position = position;
		root.AddComponent<AI_Movement>();
		T machine = root.AddComponent<T>();
		root.AddComponent<Animator>();
		machine.animController = root.AddComponent<AnimatorController>();
		Network_Entity entity = root.AddComponent<Network_Entity>();
		entity.stat_health = root.AddComponent<Stat_Health>();
		// The animal's network behaviour uses the Network_Entity on the same root, the one that
		// holds the health stat.
		machine.networkBehaviour = root.AddComponent<AI_NetworkBehaviour_Animal>();
		machine.networkBehaviour.networkEntity = entity;
		// A tick rate of zero is set on the network behaviour.
		machine.networkBehaviour.ticksPerSecond = 0;
		Set(machine, "takeDamageParticleName", "");
		Set(machine, "deflectDamageParticleName", "");
		return machine;
	}

	// The scene's GameManager with the raft pivot at the origin.
	internal static GameManager Scene()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager gameManager = scene.AddComponent<GameManager>();
		// The follow parent and the locked pivot are the same transform, and sharks biting the
		// raft end up parented to it.
		gameManager.raftFollowParent = gameManager.lockedPivot = new GameObject("LockedPivot").transform;
		// The GameManager singleton is set through reflection, because its object never becomes
		// active.
		Set(typeof(SingletonGeneric<GameManager>), "singleton", gameManager);
		return gameManager;
	}

	// A prefab object under an inactive holder, so only its copies run.
	internal static GameObject Prefab(string name)
	{
		// Each call makes its own inactive holder, so prefabs from different calls do not share a
		// parent.
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		GameObject go = new GameObject(name);
		go.transform.SetParent(holder.transform);
		return go;
	}

	internal static T State<T>(GameObject root, string name) where T : AI_State
	{
		GameObject go = new GameObject(name);
		// worldPositionStays is false, so the state's object takes its parent's pose.
		go.transform.SetParent(root.transform, false);
		return go.AddComponent<T>();
	}

	// A guest swimming in the sea.
	static Network_Player Swimmer(Vector3 position)
	{
		Network_Player player = Player(false, position);
		PersonController controller = player.gameObject.AddComponent<PersonController>();
		// A Water controller marks the player as swimming. Switching it to Ground later makes the
		// shark give up.
		controller.controllerType = ControllerType.Water;
		Set(player, "controller", controller);
		Set(player, "movementDeltaTracker", player.gameObject.AddComponent<MovementDeltaTracker>());
		// The delta tracker follows the player's own transform, so the attack can estimate where
		// the swimmer is heading.
		player.MovementDeltaTracker.trackedTransform = player.transform;
		return player;
	}

	static AI_State_Attack_Entity_Shark AttackState(AI_StateMachine_Shark shark)
	{
		AI_State_Attack_Entity_Shark attack = State<AI_State_Attack_Entity_Shark>(shark.gameObject, "AttackPlayer");
		// circulationState is the state the attack goes back to after a drive-by or when the
		// target leaves the water.
		attack.circulationState = shark.circulationSurfaceState;
		attack.reachPointEstimater = shark.gameObject.AddComponent<EstimatedTimeToReachPoint>();
		Set(attack, "biteBox", shark.gameObject.AddComponent<GizmoBox>());
		// Movement type is switched on the shark's AI_Movement for the attack.
		Set(shark.GetComponent<AI_Movement>(), "movementType", MovementType.GoldenRule);
		return attack;
	}

	// A foundation on the raft's walkable floor.
	static Block Foundation(Vector3 position)
	{
		Block block = new GameObject("Foundation").AddComponent<Block>();
		block.buildableItem = ScriptableObject.CreateInstance<Item_Base>();
		// UniqueIndex 2 is what the foundation items in these tests use. Only blocks with it are
		// foundations that can be bitten.
		block.buildableItem.UniqueIndex = 2;
		block.transform.position = position;
		ComponentManager<RaftBounds>.Value.walkableBlocks.Add(block);
		return block;
	}

	[Fact]
	public void SharkSwimsToTheClosestFoundationLocksOnAndBitesItEveryInterval()
	{
		Engine.Fresh();
		AI_StateMachine_Shark shark = Shark(new Vector3(12f, 0f, 0f));
		Block far = Foundation(new Vector3(-6f, 0f, 0f));
		Block near = Foundation(new Vector3(0f, 0f, 1f));
		shark.gameObject.SetActive(true);
		Host.RunFrames(1);
		// The shark enters the state only after one frame, once it has started up.
		shark.ChangeState(shark.biteRaftState);

		Host.RunFrames(300);
		Assert.Same(shark.biteRaftState, shark.currentState);
		// The foundation at (0, 0, 1) is about 12 m from the shark, and the one at x = -6 is 18 m
		// away, so the closer one is locked on.
		Assert.Same(near, shark.biteRaftState.currentTargetBlock);
		Assert.Same(SingletonGeneric<GameManager>.Singleton.lockedPivot, shark.transform.parent);
		Assert.True(shark.animController.GetBool("BitingRaft"));
		// Bites over 300 frames leave the target somewhere between 60 and 90 health. The other
		// foundation is never bitten.
		Assert.InRange(near.Health, 60, 90);
		Assert.Equal(100, far.Health);
		int health = near.Health;
		Host.RunFrames(20);
		// Bites then come every 20 frames, each taking 5 health.
		Assert.Equal(health - 5, near.Health);

		Object.Destroy(shark.gameObject);
		Host.RunFrames(1);
		// After the shark is destroyed, none of PlaceBlockCallStack's delegates targets its bite
		// state. A null stack counts as empty.
		Assert.DoesNotContain(BlockCreator.PlaceBlockCallStack?.GetInvocationList() ?? System.Array.Empty<System.Delegate>(), d => d.Target == (object)shark.biteRaftState);
	}

	// A foundation within 5 m is skipped, not a reason to bite nothing.
	[Fact]
	public void SharkBesideTheRaftSkipsTheFoundationAtItsSideAndTargetsTheNextOne()
	{
		Engine.Fresh();
		AI_StateMachine_Shark shark = Shark(new Vector3(4f, 0f, 0f));
		// This foundation sits 4 m from the shark, inside 5 m, so it is skipped. The next one is 7
		// m away.
		Foundation(Vector3.zero);
		Block next = Foundation(new Vector3(-3f, 0f, 0f));
		shark.gameObject.SetActive(true);
		Host.RunFrames(1);
		shark.ChangeState(shark.biteRaftState);
		Host.RunFrames(1);
		Assert.Same(shark.biteRaftState, shark.currentState);
		Assert.Same(next, shark.biteRaftState.currentTargetBlock);
	}

	[Fact]
	public void SharkRushesASwimmerBitesDrivesByAfterAMissComesBackAndGivesUpWhenTheyLeaveTheWater()
	{
		Engine.Fresh();
		AI_StateMachine_Shark shark = Shark(new Vector3(5f, -1f, 0f));
		Network_Player swimmer = Swimmer(Vector3.zero);
		AI_State_Attack_Entity_Shark attack = AttackState(shark);
		shark.gameObject.SetActive(true);
		Host.RunFrames(1);
		shark.ChangeState(attack);

		Host.RunFrames(150);
		// After 150 frames of approach, the attack trigger has been set on the animator.
		Assert.Contains("Attack", shark.animController.GetTriggers());
		// The "AttackPlayer" animation event is fired by hand. It is what marks the bite as done.
		shark.animController.AnimationString("AttackPlayer");
		Assert.True(attack.HasBitten);
		Host.RunFrames(200);
		// After 200 more frames the shark has either gone back to circulating or reset its bite
		// flag for a new run.
		Assert.True(shark.currentState == shark.circulationSurfaceState || !attack.HasBitten);
		shark.ChangeState(attack);
		swimmer.PersonController.controllerType = ControllerType.Ground;
		Host.RunFrames(1);
		// Once the swimmer is on Ground, one frame is enough for the shark to give up and
		// circulate.
		Assert.Same(shark.circulationSurfaceState, shark.currentState);
	}

	// Once its bite starts, the shark closes in on the swimmer at the bite animation's pace, not at its top speed.
	[Fact]
	public void SharkSwimsAtTheBiteAnimationsPaceOnceItsAttackStarts()
	{
		Engine.Fresh();
		AI_StateMachine_Shark shark = Shark(new Vector3(5f, -1f, 0f));
		Swimmer(Vector3.zero);
		AI_State_Attack_Entity_Shark attack = AttackState(shark);
		shark.gameObject.SetActive(true);
		Host.RunFrames(1);
		shark.ChangeState(attack);
		// Frames run one at a time until the attack trigger appears, for at most 200, so the
		// distance is taken as the bite begins.
		for (int i = 0; i < 200 && System.Array.IndexOf(shark.animController.GetTriggers(), "Attack") < 0; i++)
		{
			Host.RunFrames(1);
		}
		float distance = Vector3.Distance(shark.transform.position, Vector3.zero);

		Host.RunFrames(20);
		Assert.False(attack.HasBitten);
		// Twenty frames later the bite has not landed, but the shark is closer, so it is still
		// approaching at the slower pace.
		Assert.True(Vector3.Distance(shark.transform.position, Vector3.zero) < distance);
	}

	// The damage tally of one attack does not carry over into the next one.
	[Fact]
	public void SharkHitDuringAnAttackForcesADriveByOnlyOnceTheThresholdIsReachedInThatAttack()
	{
		Engine.Fresh();
		AI_StateMachine_Shark shark = Shark(new Vector3(1f, -1f, 0f));
		Swimmer(Vector3.zero);
		AI_State_Attack_Entity_Shark attack = AttackState(shark);
		Network_Entity entity = shark.networkBehaviour.networkEntity;
		shark.gameObject.SetActive(true);
		Host.RunFrames(1);
		shark.ChangeState(attack);
		Host.RunFrames(1);
		// In the first attack a hit of 10 reaches the threshold, and the shark is forced into a
		// drive-by, shown by HasBitten.
		entity.Damage(10f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.True(attack.HasBitten);

		shark.ChangeState(attack);
		Host.RunFrames(1);
		entity.Damage(1f, Vector3.zero, Vector3.up, EntityType.Player);
		// Going back into the attack starts a new tally, so a hit of 1 does not force a drive-by.
		Assert.False(attack.HasBitten);
	}

	[Fact]
	public void HostSpawnsACreatureFromItsPrefabListAndAClientBuildsTheSameFromTheMessage()
	{
		Engine.Fresh();
		HostGame();
		GameObject boar = Prefab("Boar");
		AI_NetworkBehaviour prefab = boar.AddComponent<AI_NetworkBehaviour>();
		prefab.behaviourType = AI_NetworkBehaviourType.Boar;
		// The prefab sits under an inactive holder, so the only running copy is the one that is
		// spawned.
		prefab.ticksPerSecond = 0;
		prefab.networkEntity = boar.AddComponent<Network_Entity>();
		prefab.networkEntity.stat_health = boar.AddComponent<Stat_Health>();
		GameObject go = new GameObject("NetworkEntities");
		go.SetActive(false);
		Network_Host_Entities entities = go.AddComponent<Network_Host_Entities>();
		// The shark's automatic spawn is switched off, so only the boar spawned here exists.
		Set(entities, "spawnShark", false);
		Set(entities, "AINetworkBehaviourPrefabs", new[] { prefab });
		go.SetActive(true);
		Host.RunFrames(1);

		// The host copies the boar prefab to the given position and registers the copy with
		// NetworkIDManager under its ObjectIndex.
		AI_NetworkBehaviour spawned = entities.CreateAINetworkBehaviour(AI_NetworkBehaviourType.Boar, new Vector3(3f, 1f, 2f));
		Assert.Equal(new Vector3(3f, 1f, 2f), spawned.transform.position);
		Assert.Same(spawned, NetworkIDManager.GetNetworkIDFromObjectIndex(spawned.ObjectIndex, typeof(AI_NetworkBehaviour)));
		// Bear is not in the prefab list, so nothing is spawned.
		Assert.Null(entities.CreateAINetworkBehaviour(AI_NetworkBehaviourType.Bear, Vector3.zero));

		spawned.networkEntity.stat_health.Value = 40f;
		Message_CreateAINetworkBehaviour message = new Message_CreateAINetworkBehaviour(Messages.CreateAINetworkBehaviour, ComponentManager<NetworkIDManager>.Value, entities.ObjectIndex, spawned.transform.position, spawned);
		// Switching to client before deserializing makes the entities component build a copy from
		// the message, as a client would.
		SetHost(false);
		entities.Deserialize(message, Steamworks.CSteamID.Nil);
		AI_NetworkBehaviour copy = System.Array.Find(Object.FindObjectsOfType<AI_NetworkBehaviour>(), b => b != spawned);
		Assert.Equal(new Vector3(3f, 1f, 2f), copy.transform.position);
		Assert.Equal(spawned.networkEntity.ObjectIndex, copy.networkEntity.ObjectIndex);
		// The copy has the host's position, entity index and health of 40, all taken from the
		// message.
		Assert.Equal(40f, copy.networkEntity.stat_health.Value);
	}

	[Fact]
	public void BearLeapsAtATargetRunningAwayAndPicksAnotherAttackAtOneStandingStill()
	{
		Engine.Fresh();
		HostGame();
		Network_Player player = Player(false, new Vector3(3f, 0f, 0f));
		GameObject body = new GameObject("PlayerBody");
		body.transform.position = player.transform.position;
		// The player's delta tracker sits on a separate body object, so moving that body is what
		// the bear sees as the player running.
		Set(player, "movementDeltaTracker", body.AddComponent<MovementDeltaTracker>());
		AI_StateMachine_Bear bear = Animal<AI_StateMachine_Bear>(Vector3.zero);
		GameObject root = bear.gameObject;
		AI_State_Bear_Decide_AttackState decide = State<AI_State_Bear_Decide_AttackState>(root, "DecideAttack");
		Set(decide, "deltaTracker", root.AddComponent<MovementDeltaTracker>());
		decide.jumpAttack = State<AI_State>(root, "JumpAttack");
		decide.randomizeAttackState = State<AI_State>(root, "RandomAttack");
		root.SetActive(true);
		Host.RunFrames(1);

		for (int i = 0; i < 25; i++)
		{
			// 0.06 m per frame is 3 m/s at 50 frames a second, for 25 frames.
			body.transform.position += new Vector3(0.06f, 0f, 0f);
			Host.RunFrames(1);
		}
		bear.ChangeState(decide);
		// Against a moving target, the decision goes straight to the jump attack, and the player
		// becomes the closest target.
		Assert.Same(decide.jumpAttack, bear.currentState);
		Assert.Same(player, bear.closestTargetPlayer);
		Host.RunFrames(30);
		bear.ChangeState(decide);
		// After 30 frames without movement, the same decision goes to the random attack instead.
		Assert.Same(decide.randomizeAttackState, bear.currentState);
	}

	[Fact]
	public void SeagullParentSpawnsGullsOnItsIntervalFiftyMetresOutUpToTheHostsCap()
	{
		Engine.Fresh();
		HostGame();
		// Both new-game flags are off, so the seagull parent treats this as a running game.
		GameManager.IsInNewGame = GameManager.QuickStartGame = false;
		ComponentManager<Raft>.Value = Scene().gameObject.AddComponent<Raft>();
		GameObject gull = Prefab("Seagull");
		Seagull prefab = gull.AddComponent<Seagull>();
		prefab.entityComponent = gull.AddComponent<Network_Entity>();
		prefab.entityComponent.stat_health = gull.AddComponent<Stat_Health>();
		prefab.anim = gull.AddComponent<Animator>();
		prefab.pickupItem = gull.AddComponent<PickupItem>();
		prefab.pickupItem.networkID = gull.AddComponent<PickupItem_Networked>();
		// The gull prefab gets its timers through private fields, including a 10 s fly-away
		// interval.
		Set(prefab, "flyAwayTimeInterval", new Interval_Float(10f));
		Set(prefab, "searchPlayerTimer", new TimerEventer(1f));
		GameObject go = new GameObject("NetworkEntities");
		go.SetActive(false);
		Network_Host_Entities entities = go.AddComponent<Network_Host_Entities>();
		Set(entities, "spawnShark", false);
		Set(entities, "seagullPrefab", prefab);
		SeagullParent parent = go.AddComponent<SeagullParent>();
		Set(parent, "networkEntities", entities);
		Set(parent, "spawnSeagullInterval", new Interval_Float(0.005f));
		// A 0.005 s interval and a chance of 100 make the parent try to spawn on nearly every
		// frame.
		Set(parent, "spawnChance", 100f);
		go.SetActive(true);

		Host.RunFrames(16);
		Seagull first = Object.FindObjectOfType<Seagull>();
		// The first gull appears 50 m out on both x and z from the raft at the origin.
		Assert.Equal(50f, Mathf.Abs(first.transform.position.x));
		Assert.Equal(50f, Mathf.Abs(first.transform.position.z));
		Assert.Equal(1, entities.SeagullCount);
		Host.RunFrames(45);
		// After 45 more frames there are only two gulls, even though a spawn is tried on nearly
		// every frame.
		Assert.Equal(2, Object.FindObjectsOfType<Seagull>().Length);
	}

	[Fact]
	public void DamageOnceAreaSkipsPlayersAlreadyHitUntilCleared()
	{
		Engine.Fresh();
		HostGame().specialEffectsVariables.damageAreaMultiplier = 1f;
		Network_Player player = Player(false, Vector3.zero);
		GameObject zone = new GameObject("Slam");
		zone.SetActive(false);
		DamageArea_DamageOnce area = zone.AddComponent<DamageArea_DamageOnce>();
		Set(area, "tickInterval", 0.5f);
		zone.SetActive(true);

		Host.RunFrames(60);
		// Sixty frames cover several 0.5 s intervals, but the player is hit only once: 100 → 90.
		Assert.Equal(90f, player.Stats.stat_health.Value);
		area.ClearAffectedEnemiesFromArea();
		// Clearing the affected list lets the next tick hit the same player again: 90 → 80.
		Host.RunFrames(26);
		Assert.Equal(80f, player.Stats.stat_health.Value);
	}
}
