/*
 * Exercises creature behaviours in a hosted game built by the shared Engine and Creatures2Tests
 * helpers. Each test calls Engine.Fresh, starts a host game, and adds players and an inactive
 * creature. It wires the creature's private fields and states with reflection Set calls, activates
 * it, steps frames with Host.RunFrames, then checks health, current state, animator flags or
 * spawned objects. Creature swaps an Animal's network behaviour for a chosen subtype. Domestic
 * builds on Creature, and StateOf finds those states again by child name. Most timer checks
 * bracket the moment a timer fires, with one assert a few frames before it and one a few frames
 * after.
 */
using UnityEngine;
using Xunit;
using static Creatures2Tests;
using static Engine;

public class Creatures3Tests
{
	// A creature of the given machine and network behaviour, as its prefab holds them (inactive until wired).
	static T Creature<T, B>(Vector3 position) where T : AI_StateMachine_Animal where B : AI_NetworkBehaviour_Animal
	{
		// Animal yields the creature with its default network behaviour. DestroyImmediate removes
		// it at once, rather than at the end of the frame as Destroy would, so the old behaviour
		// is already gone when B is added.
		T machine = Animal<T>(position);
		Object.DestroyImmediate(machine.networkBehaviour);
		// The entity is read before B is added, so the replacement can be pointed at the
		// Network_Entity already on the object.
		Network_Entity entity = machine.GetComponent<Network_Entity>();
		machine.networkBehaviour = machine.gameObject.AddComponent<B>();
		machine.networkBehaviour.networkEntity = entity;
		// Zero ticks per second matches the no-ticks setup of the Animal helper in CreaturesTests.
		machine.networkBehaviour.ticksPerSecond = 0;
		return machine;
	}

	// A remote player hurt by an enemy shows blood where hit.
	static Network_Player Bleeding(Network_Player player)
	{
		// Fills the private bloodParticles field of the player's stats with a particle system on
		// the player. Only the players the tests expect to be hurt get one.
		Set(player.Stats, "bloodParticles", player.gameObject.AddComponent<ParticleSystem>());
		return player;
	}

	/// <summary>
	/// With damageFrequency 4, the near player is still at 100 after 140 frames and at 95 after
	/// 260, so the first sting lands between those marks. The player at 8 metres is outside the
	/// five-metre reach and stays at 100.
	/// </summary>
	[Fact]
	public void BugSwarmStingsTheClosestPlayerWithinFiveMetresOnItsTimer()
	{
		Engine.Fresh();
		HostGame();
		Network_Player near = Bleeding(Player(false, new Vector3(3f, 0f, 0f)));
		Network_Player far = Player(false, new Vector3(8f, 0f, 0f));
		AI_StateMachine_BugSwarm swarm = Creature<AI_StateMachine_BugSwarm, AI_NetworkBehaviour_BugSwarm>(Vector3.zero);
		((AI_NetworkBehaviour_BugSwarm)swarm.networkBehaviour).damageFrequency = 4f;
		swarm.gameObject.SetActive(true);

		Host.RunFrames(140);
		Assert.Equal(100f, near.Stats.stat_health.Value);
		Host.RunFrames(120);
		Assert.Equal(95f, near.Stats.stat_health.Value);
		Assert.Equal(100f, far.Stats.stat_health.Value);
	}

	/// <summary>
	/// Entering the explode state sets the Explode bool at once. Between 45 and 55 frames later,
	/// the player at 2 metres drops from 100 to 97, while the one at 6 metres is untouched. The
	/// fish's GameObject is then destroyed; Unity's overloaded == reports a destroyed object as
	/// null, so the check uses == null rather than Assert.Null.
	/// </summary>
	[Fact]
	public void PufferFishSwellsThenBurstsHurtingPlayersInItsRadiusAndIsGone()
	{
		Engine.Fresh();
		HostGame();
		Network_Player near = Bleeding(Player(false, new Vector3(2f, 0f, 0f)));
		Network_Player far = Player(false, new Vector3(6f, 0f, 0f));
		AI_StateMachine_PufferFish fish = Animal<AI_StateMachine_PufferFish>(Vector3.zero);
		Set(fish, "particleEmitInterval", new Interval_Float(1f));
		fish.state_explode = State<AI_State_PufferFish_Explode>(fish.gameObject, "Explode");
		// Gives ParticleManager's static poolManager a PoolManager before the fish is activated.
		Set(typeof(ParticleManager), "poolManager", new GameObject("Pools").AddComponent<PoolManager>());
		fish.gameObject.SetActive(true);
		// One frame lets the freshly activated fish run its start-up before the test changes its
		// state by hand.
		Host.RunFrames(1);

		fish.ChangeState(fish.state_explode);
		Assert.True(fish.animController.GetBool("Explode"));
		Host.RunFrames(45);
		Assert.Equal(100f, near.Stats.stat_health.Value);
		Host.RunFrames(10);
		Assert.Equal(97f, near.Stats.stat_health.Value);
		Assert.Equal(100f, far.Stats.stat_health.Value);
		Assert.True(fish.gameObject == null);
	}

	/// <summary>
	/// The bot takes 70 damage, then enters Revive with a 1-second timer. Revive turns the pickup
	/// collider on and is still current after 45 frames. By 55 frames it has moved to
	/// doneRevivingState, health is back at 100 and the collider is off again.
	/// </summary>
	[Fact]
	public void ButlerBotKnockedDownRevivesAfterItsTimerWithFullHealth()
	{
		Engine.Fresh();
		HostGame();
		AI_StateMachine_ButlerBot bot = Animal<AI_StateMachine_ButlerBot>(Vector3.zero);
		GameObject root = bot.gameObject;
		Set(bot, "tracksRenderer", root.AddComponent<MeshRenderer>());
		// Each screen field is private and named here; each gets its own empty GameObject.
		foreach (string face in new[] { "screen_Help", "screen_Damaged", "screen_Normal", "screen_Stunned" })
		{
			Set(bot, face, new GameObject(face));
		}
		AI_State_Revive revive = State<AI_State_Revive>(root, "Revive");
		revive.reviveTimer = new TimerEventer(1f);
		revive.doneRevivingState = State<AI_State>(root, "Roam");
		revive.pickupColliderToReset = new GameObject("Pickup").AddComponent<BoxCollider>();
		root.SetActive(true);
		Host.RunFrames(1);
		Network_Entity entity = bot.networkBehaviour.networkEntity;
		// The 70 player damage leaves 30 of 100 health, so reading 100 after the revive shows
		// health was restored, not merely kept.
		entity.Damage(70f, Vector3.zero, Vector3.up, EntityType.Player);

		bot.ChangeState(revive);
		Assert.True(revive.pickupColliderToReset.enabled);
		Host.RunFrames(45);
		Assert.Same(revive, bot.currentState);
		Host.RunFrames(10);
		Assert.Same(revive.doneRevivingState, bot.currentState);
		Assert.Equal(100f, entity.stat_health.Value);
		Assert.False(revive.pickupColliderToReset.enabled);
	}

	// The eat timer sends the boss to eat only from the states allowed to switch, not from any timed state.
	[Fact]
	public void HyenaBossGoesToEatOnItsTimerOnlyFromStatesAllowedToSwitch()
	{
		Engine.Fresh();
		HostGame();
		AI_StateMachine_HyenaBoss boss = Animal<AI_StateMachine_HyenaBoss>(Vector3.zero);
		GameObject root = boss.gameObject;
		AI_State roam = State<AI_State>(root, "Roam");
		AI_State pin = State<AI_State>(root, "PinDown");
		boss.eatState = State<AI_State>(root, "Eat");
		// Both roam and pin feed the eat timer, but only roam is allowed to switch to eat. So 60
		// frames in pin, past the 1-second timer, still leave the boss pinning, while 45 further
		// frames in roam are enough to reach eatState.
		boss.statesToIncreaseEatTimer.AddRange(new[] { roam, pin });
		boss.canSwitchToEatStates.Add(roam);
		boss.eatTimer = new TimerEventer(1f);
		boss.damageThreshold = 50f;
		// Gives the machine a start state to begin in before the test's own ChangeState calls.
		Set(boss, "startState", State<AI_State>(root, "Intro"));
		root.SetActive(true);
		Host.RunFrames(1);

		boss.ChangeState(pin);
		Host.RunFrames(60);
		Assert.Same(pin, boss.currentState);
		boss.ChangeState(roam);
		Host.RunFrames(45);
		Assert.Same(boss.eatState, boss.currentState);
	}

	// A Play on cooldown skips only itself; the Stop set for the same event still runs.
	[Fact]
	public void StateSoundsPlayOnEnterWithACooldownAndStillStopOtherSounds()
	{
		Engine.Fresh();
		HostGame();
		AI_StateMachine machine = Animal<AI_StateMachine_Animal>(Vector3.zero);
		AI_State growl = State<AI_State>(machine.gameObject, "Growl");
		AI_State idle = State<AI_State>(machine.gameObject, "Idle");
		FMODUnity.StudioEventEmitter roar = machine.gameObject.AddComponent<FMODUnity.StudioEventEmitter>();
		FMODUnity.StudioEventEmitter purr = machine.gameObject.AddComponent<FMODUnity.StudioEventEmitter>();
		roar.Event = "event:/Roar";
		purr.Event = "event:/Purr";
		Set(growl.gameObject.AddComponent<AI_State_SoundPlayer>(), "soundpropertySetting", new[]
		{
			new StateSoundPlaySetting { stateEvent = AIStateEvent.EnterState, soundSetting = SoundSetting.Play, eventEmitter = roar, soundCooldown = 10f, latestSoundPlayTimeStamp = -10f },
			new StateSoundPlaySetting { stateEvent = AIStateEvent.EnterState, soundSetting = SoundSetting.Stop, eventEmitter = purr },
		});
		machine.gameObject.SetActive(true);

		machine.ChangeState(growl);
		Assert.True(roar.IsPlaying());
		// With roar stopped by hand, a later true from IsPlaying could only come from a fresh
		// Play.
		roar.Stop();
		machine.ChangeState(idle);
		purr.Play();
		machine.ChangeState(growl);
		Assert.False(roar.IsPlaying());
		Assert.False(purr.IsPlaying());
	}

	/// <summary>
	/// One fearless stack keeps the boar walking when hit for 10. With zero stacks, the same hit
	/// sends it to runAwayState rather than the ChargeUp damageTakenState.
	/// </summary>
	[Fact]
	public void BoarHitWhileWalkingRunsAwayWithoutAPathButNotWhileFearless()
	{
		Engine.Fresh();
		HostGame();
		Player(false, new Vector3(5f, 0f, 0f));
		AI_StateMachine_Boar boar = Creature<AI_StateMachine_Boar, AI_NetworkBehaviour_Boar>(Vector3.zero);
		GameObject root = boar.gameObject;
		boar.eventRef_footStep = root.AddComponent<FMODUnity.StudioEventEmitter>();
		boar.movement = root.GetComponent<AI_Movement>();
		// The agent is added but left disabled, so the walk state has no NavMesh path to follow
		// when the hit comes.
		boar.movement.agent = root.AddComponent<UnityEngine.AI.NavMeshAgent>();
		boar.movement.agent.enabled = false;
		AI_State_Boar_Circulate_Walk walk = State<AI_State_Boar_Circulate_Walk>(root, "Walk");
		Set(walk, "damageTakenState", State<AI_State>(root, "ChargeUp"));
		AI_State run = State<AI_State>(root, "Run");
		Set(walk, "runAwayState", run);
		root.SetActive(true);
		Host.RunFrames(1);
		Network_Entity entity = boar.networkBehaviour.networkEntity;

		boar.ChangeState(walk);
		boar.SetFearlessStacks(1);
		entity.Damage(10f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Same(walk, boar.currentState);
		boar.SetFearlessStacks(0);
		entity.Damage(10f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Same(run, boar.currentState);
	}

	// A domestic animal as its prefab is made: carry and capture parts and its raft, hungry, eat and captured states.
	static AI_StateMachine_Domestic Domestic<B>() where B : AI_NetworkBehaviour_Domestic
	{
		// The states go into private fields of the network behaviour. The tests later look them up
		// again by these names with StateOf.
		AI_StateMachine_Domestic animal = Creature<AI_StateMachine_Domestic, B>(Vector3.zero);
		GameObject root = animal.gameObject;
		root.AddComponent<Carry>();
		root.AddComponent<CaptureAnimal>();
		Set(animal.networkBehaviour, "defaultRaftState", State<AI_State>(root, "RaftIdle"));
		Set(animal.networkBehaviour, "hungryState", State<AI_State>(root, "Hungry"));
		Set(animal.networkBehaviour, "eatState", State<AI_State_Domestic_Eat>(root, "Eat"));
		Set(animal.networkBehaviour, "capturedState", State<AI_State>(root, "Captured"));
		return animal;
	}

	/// <summary>
	/// Transform.Find searches the children by name, so the name must match the one given when the
	/// state was made. If it is missing, Find returns null and the GetComponent call throws.
	/// </summary>
	static AI_State StateOf(AI_StateMachine machine, string name)
	{
		return machine.transform.Find(name).GetComponent<AI_State>();
	}

	[Fact]
	public void WildDomesticAnimalCaughtInANetIsCapturedAndCountedOnce()
	{
		Engine.Fresh();
		// Achievement tracking is switched on so that the capture is counted.
		HostGame().achievementVariables.trackAchievments = true;
		Scene();
		AI_StateMachine_Domestic goat = Domestic<AI_NetworkBehaviour_Domestic>();
		AI_NetworkBehaviour_Domestic domestic = (AI_NetworkBehaviour_Domestic)goat.networkBehaviour;
		goat.gameObject.SetActive(true);
		Host.RunFrames(1);
		// The capture counter is a private static field of AchievementHandler, so it is read
		// through reflection.
		System.Reflection.FieldInfo stat = typeof(AchievementHandler).GetField("Stat_player_capturedAnimals", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		// Taking a baseline keeps the assert independent of captures counted earlier.
		int captured = (int)stat.GetValue(null);

		// Setting IsCaptured moves the goat to Captured and adds one to the counter. After
		// returning to RaftIdle, a second capture leaves the count at the baseline plus one.
		domestic.captureScript.IsCaptured = true;
		Assert.Same(StateOf(goat, "Captured"), goat.currentState);
		Assert.Equal(captured + 1, (int)stat.GetValue(null));
		goat.ChangeState(StateOf(goat, "RaftIdle"));
		domestic.captureScript.IsCaptured = true;
		Assert.Equal(captured + 1, (int)stat.GetValue(null));
	}

	/// <summary>
	/// The llama starts with startHunger 0.5 and hungerGain 30. Within 30 frames on the raft it
	/// turns hungry and Starving is set. Eating the grass puts HungerTimer between 29 and 30 and
	/// empties the plot's slot, and Starving clears on the next frame.
	/// </summary>
	[Fact]
	public void TamedDomesticAnimalStarvesGoesHungryAndEatingAPlantFeedsItAndHarvestsThePlant()
	{
		Engine.Fresh();
		SO_GameModeValue mode = HostGame();
		mode.domesticVariables.startHunger = 0.5f;
		mode.domesticVariables.hungerGain = 30f;
		Scene();
		Network_Player local = Player(true, new Vector3(9f, 0f, 0f));
		// Makes this player the value ComponentManager holds for Network_Player, with a
		// PlantManager whose playerNetwork points back at it.
		ComponentManager<Network_Player>.Value = local;
		GameObject plants = new GameObject("PlantManager");
		plants.transform.SetParent(local.transform);
		Set(local, "plantManager", plants.AddComponent<PlantManager>());
		Set(local.PlantManager, "playerNetwork", local);
		AI_StateMachine_Domestic llama = Domestic<AI_NetworkBehaviour_Domestic>();
		GameObject root = llama.gameObject;
		AI_NetworkBehaviour_Domestic domestic = (AI_NetworkBehaviour_Domestic)llama.networkBehaviour;
		AI_State onRaft = StateOf(llama, "RaftIdle");
		AI_State hungry = StateOf(llama, "Hungry");
		AI_State_Domestic_Eat eat = (AI_State_Domestic_Eat)StateOf(llama, "Eat");
		domestic.IsTamed = true;
		Cropplot plot = new GameObject("Cropplot").AddComponent<Cropplot>();
		Plant grass = new GameObject("Grass").AddComponent<Plant>();
		grass.pickupComponent = grass.gameObject.AddComponent<PickupItem>();
		grass.pickupComponent.networkID = grass.gameObject.AddComponent<PickupItem_Networked>();
		grass.cropplot = plot;
		grass.plantationSlotIndex = 0;
		// Slot 0 holds the grass and is marked busy, and the grass's plantationSlotIndex 0 refers
		// back to it. The harvest shows up as that slot's plant turning null.
		plot.plantationSlots.Add(new PlantationSlot { plant = grass, busy = true });
		root.SetActive(true);
		Host.RunFrames(1);

		llama.ChangeState(onRaft);
		Host.RunFrames(30);
		Assert.Same(hungry, llama.currentState);
		Assert.True(llama.animController.GetBool("Starving"));
		eat.plantToEat = grass;
		llama.ChangeState(eat);
		llama.ChangeState(onRaft);
		Assert.InRange(domestic.HungerTimer, 29f, 30f);
		Assert.Null(plot.plantationSlots[0].plant);
		Host.RunFrames(1);
		Assert.False(llama.animController.GetBool("Starving"));
	}

	/// <summary>
	/// The bird hovers 15 metres straight above the player. One frame after entering DropStone, a
	/// StoneDrop exists at the bird's position and falls with negative y velocity. The bird then
	/// has no stone, cannot drop another, and is back in its circulate state.
	/// </summary>
	[Fact]
	public void StoneBirdAbovePlayerDropsItsStoneOnThemAndStartsItsCooldown()
	{
		Engine.Fresh();
		HostGame();
		Network_Player player = Player(false, new Vector3(4f, 0f, 2f));
		Set(player, "controller", player.gameObject.AddComponent<PersonController>());
		AI_StateMachine_StoneBird bird = Animal<AI_StateMachine_StoneBird>(new Vector3(4f, 15f, 2f));
		GameObject root = bird.gameObject;
		bird.target = player;
		AI_State_StoneBird_DropStone drop = bird.dropStoneState = State<AI_State_StoneBird_DropStone>(root, "DropStone");
		AI_State_CirculateSpawn_Air_StoneBird circulate = State<AI_State_CirculateSpawn_Air_StoneBird>(root, "Circulate");
		Set(drop, "circulateState", circulate);
		Set(circulate, "landState", State<AI_State_AirLand_AwayFromPlayer>(root, "Land"));
		Set(drop, "movement", root.GetComponent<AI_Movement>());
		Transform stone = new GameObject("Stone").transform;
		stone.SetParent(root.transform, false);
		Set(drop, "stoneModel", stone);
		// The prefab's StoneDrop carries its own Rigidbody, so the spawned copy has a body whose
		// velocity the asserts can read.
		GameObject prefab = Prefab("StoneDrop");
		StoneDrop stonePrefab = prefab.AddComponent<StoneDrop>();
		stonePrefab.rigidBody = prefab.AddComponent<Rigidbody>();
		Set(drop, "stoneDropPrefab", stonePrefab);
		root.SetActive(true);
		Host.RunFrames(1);

		bird.ChangeState(drop);
		Host.RunFrames(1);
		StoneDrop dropped = Object.FindObjectOfType<StoneDrop>();
		Assert.Equal(new Vector3(4f, 15f, 2f), dropped.transform.position);
		Assert.True(dropped.rigidBody.velocity.y < 0f);
		Assert.False(drop.HasStone);
		Assert.False(drop.CanDropStone);
		Assert.Same(circulate, bird.currentState);
	}

	/// <summary>
	/// A hit of 10 lifts the lure light from 1 to 5 within 10 frames, and 250 frames later it is
	/// back to 1 within three decimal places. A lethal hit moves the fish to its dead state, which
	/// at once sets intensity to 2 and range to 1.
	/// </summary>
	[Fact]
	public void AnglerFishFlashesItsLightWhenHitThenFadesBackAndDimsItWhenDead()
	{
		Engine.Fresh();
		HostGame();
		AI_StateMachine_AnglerFish fish = Animal<AI_StateMachine_AnglerFish>(Vector3.zero);
		GameObject root = fish.gameObject;
		fish.rend = root.AddComponent<MeshRenderer>();
		Light lamp = new GameObject("Lure").AddComponent<Light>();
		lamp.intensity = 1f;
		lamp.range = 8f;
		fish.lightAffector = lamp.gameObject.AddComponent<EnvironmentLightAffector>();
		fish.lightAffector.targetLight = lamp;
		// A constant curve of 1 over the range 0 to 1 gives the ElectricityWater entry the same
		// value wherever it is sampled.
		fish.lightAffector.affectorData.Add(new EnvironmentLightAffector.LightAffectorData { ID = EnvironmentLightAffector.AffectorID.ElectricityWater, lightingCurve = AnimationCurve.Constant(0f, 1f, 1f) });
		AI_State_AnglerFish_Dead dead = State<AI_State_AnglerFish_Dead>(root, "Dead");
		dead.light = lamp;
		fish.deadState = dead;
		root.SetActive(true);
		Host.RunFrames(1);
		Network_Entity entity = fish.networkBehaviour.networkEntity;

		entity.Damage(10f, Vector3.zero, Vector3.up, EntityType.Player);
		Host.RunFrames(10);
		Assert.Equal(5f, lamp.intensity);
		Host.RunFrames(250);
		Assert.Equal(1f, lamp.intensity, 3);
		entity.Damage(100f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Equal(2f, lamp.intensity);
		Assert.Equal(1f, lamp.range);
	}

	// The charge-up builds speed from still to full over the charge time instead of starting at full speed.
	[Fact]
	public void VarunaChargingUpAtAPlayerInItsArenaGathersSpeedOverTheChargeTime()
	{
		Engine.Fresh();
		HostGame();
		Network_Player player = Player(false, new Vector3(0f, 0f, 30f));
		GameObject arena = new GameObject("Arena");
		arena.SetActive(false);
		Set(arena.AddComponent<AreaZone>(), "size", new Vector3(200f, 200f, 200f));
		arena.AddComponent<VarunaBossHelperScript>();
		System.Collections.Generic.Dictionary<ObjectOfInterestType, Transform> interest = new System.Collections.Generic.Dictionary<ObjectOfInterestType, Transform>();
		// All five object-of-interest types point at the same arena transform, so every lookup of
		// floors, helper script or allowed zone finds the one 200-metre zone.
		foreach (ObjectOfInterestType type in new[] { ObjectOfInterestType.Varuna_Boss_Floor_1, ObjectOfInterestType.Varuna_Boss_Floor_2, ObjectOfInterestType.Varuna_Boss_Floor_3, ObjectOfInterestType.Varuna_Boss_HelperScript, ObjectOfInterestType.Varuna_Boss_AreaZone_AllowedTarget })
		{
			interest[type] = arena.transform;
		}
		Set(typeof(ObjectManager), "ObjectsOfInterest", interest);
		AI_StateMachine_Boss_Varuna boss = Animal<AI_StateMachine_Boss_Varuna>(Vector3.zero);
		GameObject root = boss.gameObject;
		// Gravity is off, so the body moves only through the boss's own movement.
		root.AddComponent<Rigidbody>().useGravity = false;
		AI_Movement movement = root.GetComponent<AI_Movement>();
		movement.model = root.transform;
		movement.defaultMovementSpeed = 10f;
		boss.waypointCirculation = State<AI_State_VarunaBoss_Waypoint_Circulation>(root, "Circulate");
		AI_State_Chargeup_Boss_Varuna chargeUp = State<AI_State_Chargeup_Boss_Varuna>(root, "ChargeUp");
		Set(chargeUp, "movement", movement);
		Set(chargeUp, "lockOnMode", false);
		Set(chargeUp, "usesMovementPrediction", false);
		Set(chargeUp, "originChargeTimeMin", 2f);
		chargeUp.cancelIfNoVisionToPlayer = false;
		chargeUp.cancelChargeUpState = State<AI_State>(root, "Cancel");
		AI_State_VarunaBoss_Charge charge = State<AI_State_VarunaBoss_Charge>(root, "Charge");
		charge.animCont = boss.animController;
		Set(charge, "chargeMovementType", MovementType.Rigidbody);
		Set(chargeUp, "chargeChannelDoneState", charge);
		root.SetActive(true);
		Host.RunFrames(1);

		// The target is a player 30 units away on z. After 20 frames, z is between 0.05 and 0.8.
		// After 80 frames, it is between 3 and 10. Together these show the speed rising from a
		// near standstill over the 2-second charge time.
		boss.ChangeState(chargeUp, player);
		Host.RunFrames(20);
		Assert.Same(player, boss.enemyTarget);
		Assert.InRange(root.transform.position.z, 0.05f, 0.8f);
		Host.RunFrames(60);
		Assert.InRange(root.transform.position.z, 3f, 10f);

		// A charge with no damage box still starts: the boss charges and gathers charge speed.
		Host.RunFrames(60);
		Assert.Same(charge, boss.currentState);
		Assert.True(root.GetComponent<Animator>().GetBool("Charging"));
		Assert.True(movement.MovementSpeed > movement.defaultMovementSpeed);
	}

	// A pin-down left for another state no longer steers the boss once its target is lost.
	[Fact]
	public void HyenaBossSentToEatDuringAPinDownStaysEatingWhenThePinTargetIsLost()
	{
		Engine.Fresh();
		HostGame();
		Network_Player player = Player(false, new Vector3(0f, 0f, -5f));
		GameObject arena = new GameObject("Arena");
		Set(arena.AddComponent<AreaZone>(), "size", new Vector3(40f, 40f, 40f));
		Set(typeof(ObjectManager), "ObjectsOfInterest", new System.Collections.Generic.Dictionary<ObjectOfInterestType, Transform> { { ObjectOfInterestType.Utopia_HyenaBossAreaZone, arena.transform } });
		AI_StateMachine_HyenaBoss boss = Animal<AI_StateMachine_HyenaBoss>(Vector3.zero);
		GameObject root = boss.gameObject;
		root.GetComponent<AI_Movement>().model = root.transform;
		boss.eatState = State<AI_State>(root, "Eat");
		// A 100-second eat timer keeps the timer from sending the boss to eat on its own; only the
		// test's ChangeState does.
		boss.eatTimer = new TimerEventer(100f);
		AI_State_PinDown pin = State<AI_State_PinDown>(root, "PinDown");
		Set(pin, "nextState", State<AI_State>(root, "Roam"));
		Set(pin, "animatorController", boss.animController);
		Set(pin, "attachPlayerScript", root.AddComponent<AttachPlayer>());
		Set(boss, "startState", State<AI_State>(root, "Intro"));
		root.SetActive(true);
		Host.RunFrames(1);

		boss.ChangeState(pin);
		Host.RunFrames(5);
		boss.ChangeState(boss.eatState);
		// Moving the player 50 units away puts them outside the 40-unit arena zone, so the pin
		// target is lost while the boss is already eating.
		player.transform.position = new Vector3(0f, 0f, -50f);
		Host.RunFrames(5);
		Assert.Same(boss.eatState, boss.currentState);
	}

	[Fact]
	public void TamedFedDomesticAnimalRegrowsItsResourceButNotWhileStarving()
	{
		Engine.Fresh();
		// startHunger 1 starts the goat fed. With originRegenTime 0.5, the milk is not ready after
		// 20 frames but is after 30. After the milk is taken, 50 more frames leave the goat
		// starving and the milk still not regrown.
		HostGame().domesticVariables.startHunger = 1f;
		Scene();
		AI_StateMachine_Domestic goat = Domestic<AI_NetworkBehaviour_Domestic_Resource>();
		AI_NetworkBehaviour_Domestic_Resource domestic = (AI_NetworkBehaviour_Domestic_Resource)goat.networkBehaviour;
		ResourceRegenerative milk = goat.gameObject.AddComponent<ResourceRegenerative>();
		milk.resource = ScriptableObject.CreateInstance<SO_ResourceRegenerative>();
		milk.resource.originRegenTime = 0.5f;
		Set(domestic, "resource", milk);
		domestic.IsTamed = true;
		goat.gameObject.SetActive(true);
		Host.RunFrames(20);
		Assert.False(milk.IsReady);
		Host.RunFrames(10);
		Assert.True(milk.IsReady);

		milk.DeplenishResource();
		Host.RunFrames(50);
		Assert.True(domestic.IsStarving);
		Assert.False(milk.IsReady);
	}
}
