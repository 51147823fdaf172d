/*
 * Tests the base state machine, state components and plain animals without starting a host game.
 * Creature marks this side as host with all landmarks loaded and builds an inactive root holding
 * AI_Movement and the machine. Part puts each state or component on its own named child, and
 * Animal adds animator, health and a network behaviour on top. Each test fills private fields with
 * Set, activates the root, then drives it through ChangeState, Damage or Host.RunFrames and checks
 * state, event order, animator values, health or position. The last test builds two Animals and
 * matches their states by stateIndex.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Engine;

public class CreaturesTests
{
	// A creature root (inactive until wired, as a prefab is) with its state machine; the game runs as host with landmarks loaded.
	static GameObject Creature<T>(out T machine) where T : AI_StateMachine
	{
		SetHost(true);
		Raft_Network.IsAllLandmarksLoaded = true;
		GameObject root = new GameObject("Creature");
		// Unity does not call Awake on components of an inactive object, so the components added
		// next wait until the test activates the root after wiring them.
		root.SetActive(false);
		root.AddComponent<AI_Movement>();
		machine = root.AddComponent<T>();
		return root;
	}

	static T Part<T>(GameObject root, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(root.transform);
		return go.AddComponent<T>();
	}

	// An animal with animator, health and network behaviour (no ticks, no particles); still inactive.
	static AI_StateMachine_Animal Animal(out GameObject root, out Network_Entity entity)
	{
		root = Creature(out AI_StateMachine_Animal machine);
		Set(machine, "takeDamageParticleName", "");
		Set(machine, "deflectDamageParticleName", "");
		root.AddComponent<Animator>();
		machine.animController = root.AddComponent<AnimatorController>();
		entity = root.AddComponent<Network_Entity>();
		entity.entityType = EntityType.Enemy;
		entity.stat_health = root.AddComponent<Stat_Health>();
		machine.networkBehaviour = root.AddComponent<AI_NetworkBehaviour_Animal>();
		machine.networkBehaviour.networkEntity = entity;
		machine.networkBehaviour.ticksPerSecond = 0;
		return machine;
	}

	/// <summary>
	/// With a 0.2-second wait, the machine has no state after 20 frames and is in Wait after 26.
	/// Clearing IsAllLandmarksLoaded holds it in Wait for 20 more frames. Once landmarks are loaded
	/// again, 12 frames bring it to Roam, and Wait reports inactive.
	/// </summary>
	[Fact]
	public void StateMachineStartsOnHostWaitsAndSwitchesByIndexAndBack()
	{
		Engine.Fresh();
		GameObject root = Creature(out AI_StateMachine machine);
		AI_State_Wait wait = Part<AI_State_Wait>(root, "Wait");
		AI_State roam = Part<AI_State>(root, "Roam");
		wait.stateIndex = 1;
		roam.stateIndex = 2;
		Set(wait, "waitInterval", new Interval_Float(0.2f));
		Set(wait, "nextState", roam);
		Set(machine, "startState", wait);
		root.SetActive(true);
		// The handlers are attached after activation but before any frame runs, so the first entry
		// into Wait is logged.
		List<string> log = new List<string>();
		machine.OnEnterState += s => log.Add("+" + s.name);
		machine.OnExitState += s => log.Add("-" + s.name);

		Host.RunFrames(20);
		Assert.Null(machine.currentState);
		Host.RunFrames(6);
		Assert.Same(wait, machine.currentState);
		Raft_Network.IsAllLandmarksLoaded = false;
		Host.RunFrames(20);
		Assert.Same(wait, machine.currentState);
		Raft_Network.IsAllLandmarksLoaded = true;
		Host.RunFrames(12);
		Assert.Same(roam, machine.currentState);
		Assert.False(wait.IsActive());

		machine.ChangeToPreviousState();
		machine.ChangeState(2u);
		// Each change logs the exit of the old state before the entry of the new.
		// ChangeToPreviousState returns to Wait, and index 2 selects Roam.
		Assert.Equal(new[] { "+Wait", "-Wait", "+Roam", "-Roam", "+Wait", "-Wait", "+Roam" }, log);
	}

	/// <summary>
	/// On entering Attack, the animator gets AttackType 2, Angry true and one Attack trigger.
	/// Leaving Attack applies the exit setting, whose boolValue is left at its default of false, so
	/// Angry turns false.
	/// </summary>
	[Fact]
	public void StateAnimatorSetsParametersOnEnterAndExit()
	{
		Engine.Fresh();
		GameObject root = Creature(out AI_StateMachine machine);
		root.AddComponent<Animator>();
		AnimatorController anim = root.AddComponent<AnimatorController>();
		AI_State attack = Part<AI_State>(root, "Attack");
		AI_State idle = Part<AI_State>(root, "Idle");
		Set(attack.gameObject.AddComponent<AI_StateAnimator>(), "animatorPropertySettings", new[]
		{
			new AnimatorPropertySetting { propertyType = AnimatorPropertyType.Int, eventType = AIStateEvent.EnterState, parameterName = "AttackType", intValue = 2 },
			new AnimatorPropertySetting { propertyType = AnimatorPropertyType.Bool, eventType = AIStateEvent.EnterState, parameterName = "Angry", boolValue = true },
			new AnimatorPropertySetting { propertyType = AnimatorPropertyType.Trigger, eventType = AIStateEvent.EnterState, parameterName = "Attack" },
			new AnimatorPropertySetting { propertyType = AnimatorPropertyType.Bool, eventType = AIStateEvent.ExitState, parameterName = "Angry" },
		});
		root.SetActive(true);

		machine.ChangeState(attack);
		Assert.Equal(2, anim.GetInt("AttackType"));
		Assert.True(anim.GetBool("Angry"));
		Assert.Equal(new[] { "Attack" }, anim.GetTriggers());
		machine.ChangeState(idle);
		Assert.False(anim.GetBool("Angry"));
	}

	[Fact]
	public void ComponentsOnOneStateSwitchByTimerAndByDamageThreshold()
	{
		Engine.Fresh();
		GameObject root = Creature(out AI_StateMachine machine);
		Network_Entity entity = root.AddComponent<Network_Entity>();
		entity.stat_health = root.AddComponent<Stat_Health>();
		AI_State graze = Part<AI_State>(root, "Graze");
		AI_State walk = Part<AI_State>(root, "Walk");
		AI_State flee = Part<AI_State>(root, "Flee");
		AI_Component_TimerSwitchState timer = graze.gameObject.AddComponent<AI_Component_TimerSwitchState>();
		Set(timer, "timer", new TimerEventer(0.5f));
		Set(timer, "nextState", walk);
		AI_Component_DamageTakenSwitchState hurt = graze.gameObject.AddComponent<AI_Component_DamageTakenSwitchState>();
		Set(hurt, "damageThreshold", 20f);
		Set(hurt, "damageTakenState", flee);
		AI_ComponentManager manager = root.AddComponent<AI_ComponentManager>();
		Set(manager, "listenToDamageTaken", true);
		Set(manager, "networkEntity", entity);
		root.SetActive(true);

		machine.ChangeState(graze);
		// 15 damage stays below the threshold of 20, so only the 0.5-second timer acts: Graze is
		// still current after 20 frames and Walk after 30.
		entity.Damage(15f, Vector3.zero, Vector3.up, EntityType.Player);
		Host.RunFrames(20);
		Assert.Same(graze, machine.currentState);
		Host.RunFrames(10);
		Assert.Same(walk, machine.currentState);

		// Leaving the state clears the damage tally of the second component too.
		machine.ChangeState(graze);
		// Had the earlier 15 still counted, this 10 would reach 25 and pass 20. Instead the state
		// holds, and the next 10 brings the tally to exactly 20, which switches to Flee. Health is
		// 100 less 15, 10 and 10, which is 65.
		entity.Damage(10f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Same(graze, machine.currentState);
		entity.Damage(10f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Same(flee, machine.currentState);
		Assert.Equal(65f, entity.stat_health.Value);
	}

	[Fact]
	public void AnimalDamageFleesUnlessFearlessDiesAndDecays()
	{
		Engine.Fresh();
		AI_StateMachine_Animal machine = Animal(out GameObject root, out Network_Entity entity);
		AI_State idle = Part<AI_State>(root, "Idle");
		machine.damageTakenState = Part<AI_State>(root, "Flee");
		AI_State_Dead dead = Part<AI_State_Dead>(root, "Dead");
		machine.deadState = dead;
		AI_State decay = Part<AI_State>(root, "Decay");
		Set(dead, "removeBodyTime", 1f);
		Set(dead, "decayState", decay);
		root.SetActive(true);
		Host.RunFrames(1);
		machine.ChangeState(idle);

		// While invulnerable, the 50 player damage leaves health at 100.
		entity.IsInvurnerable = true;
		entity.Damage(50f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Equal(100f, entity.stat_health.Value);
		entity.IsInvurnerable = false;
		machine.ChangeState(idle);
		// A fearless state keeps Idle through a 30 hit. Without it, the next 30 sends the animal
		// to damageTakenState and fires TakeDamage.
		idle.IsFearlessInState = true;
		entity.Damage(30f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Same(idle, machine.currentState);
		idle.IsFearlessInState = false;
		entity.Damage(30f, Vector3.zero, Vector3.up, EntityType.Player);
		Assert.Same(machine.damageTakenState, machine.currentState);
		Assert.Contains("TakeDamage", machine.animController.GetTriggers());

		// Invulnerability is set again, yet the asserts expect this enemy-sourced hit to kill. The
		// dead state then holds for 45 frames and gives way to Decay by 55, with removeBodyTime at
		// 1.
		entity.IsInvurnerable = true;
		entity.Damage(999999f, Vector3.zero, Vector3.up, EntityType.Enemy);
		Assert.True(entity.IsDead);
		Assert.Same(dead, machine.currentState);
		Host.RunFrames(45);
		Assert.Same(dead, machine.currentState);
		Host.RunFrames(10);
		Assert.Same(decay, machine.currentState);
	}

	[Fact]
	public void SharkIsCountedBacksOffToAPointBehindItAndMovesOn()
	{
		Engine.Fresh();
		SO_GameModeValue mode = ScriptableObject.CreateInstance<SO_GameModeValue>();
		mode.gameMode = GameMode.Peaceful;
		Set(typeof(GameModeValueManager), "isSetup", true);
		// Peaceful mode is installed as the current difficulty, and the manager is marked set up
		// so it uses these values.
		Set(typeof(GameModeValueManager), "gameModeValues", new[] { mode, mode });
		Set(typeof(GameModeValueManager), "currentDifficulty", mode);
		GameObject scene = new GameObject("GameManager");
		// The GameManager object stays inactive, so its components are never woken. They are only
		// registered: one in the singleton field, the other in ComponentManager.
		scene.SetActive(false);
		Set(typeof(SingletonGeneric<GameManager>), "singleton", scene.AddComponent<GameManager>());
		ComponentManager<Network_Host_Entities>.Value = scene.AddComponent<Network_Host_Entities>();
		GameObject root = Creature(out AI_StateMachine_Shark shark);
		root.AddComponent<Rigidbody>();
		Set(shark, "sharkRenderer", root.AddComponent<MeshRenderer>());
		shark.newBiteSound = new StudioEventEmitterSustain { eventEmitter = root.AddComponent<FMODUnity.StudioEventEmitter>() };
		root.AddComponent<Animator>();
		shark.animController = root.AddComponent<AnimatorController>();
		Set(root.GetComponent<AI_Movement>(), "settings", new BoidSettings { rotationSpeed = 360f });
		Network_Entity entity = root.AddComponent<Network_Entity>();
		entity.stat_health = root.AddComponent<Stat_Health>();
		shark.networkBehaviour = root.AddComponent<AI_NetworkBehaviour_Animal>();
		shark.networkBehaviour.networkEntity = entity;
		shark.networkBehaviour.ticksPerSecond = 0;
		AI_State_MoveAwayFromRaft_Shark away = Part<AI_State_MoveAwayFromRaft_Shark>(root, "MoveAway");
		away.maxStateDuration = 10f;
		away.pointReachedState = Part<AI_State>(root, "Circulate");
		root.transform.position = new Vector3(100f, -2f, 0f);
		root.SetActive(true);
		Host.RunFrames(1);
		// One frame after activation, the host's entity list counts this shark once.
		Assert.Equal(1, ComponentManager<Network_Host_Entities>.Value.SharkCount);

		shark.ChangeState(away);
		// Starting at x 100 and z 0, the shark reaches its point within 200 frames, ending with x
		// above 95 and z below -2, then moves to pointReachedState.
		Host.RunFrames(200);
		Assert.Same(away.pointReachedState, shark.currentState);
		Assert.True(root.transform.position.x > 95f && root.transform.position.z < -2f);
		// Destroy takes effect at the end of the frame, so a frame is run before checking that the
		// shark count is back to 0.
		Object.Destroy(root);
		Host.RunFrames(1);
		Assert.Equal(0, ComponentManager<Network_Host_Entities>.Value.SharkCount);
	}

	[Fact]
	public void ClientAnimalTakesHostStateSpeedAndEasesToPose()
	{
		Engine.Fresh();
		AI_StateMachine_Animal host = Animal(out GameObject hostRoot, out _);
		AI_State hunt = Part<AI_State>(hostRoot, "Hunt");
		hunt.stateIndex = 3;
		AI_StateMachine_Animal client = Animal(out GameObject clientRoot, out _);
		// The client has an extra Idle state ahead of Hunt, so the match with the host's Hunt
		// works by stateIndex 3 and not by child order.
		Part<AI_State>(clientRoot, "Idle").stateIndex = 1;
		AI_State clientHunt = Part<AI_State>(clientRoot, "Hunt");
		clientHunt.stateIndex = 3;
		hostRoot.SetActive(true);
		clientRoot.SetActive(true);
		hostRoot.transform.position = new Vector3(4.567f, -1f, 2f);
		host.ChangeState(hunt);
		host.animController.SetFloat("Speed", 1.5f);

		// The message is built from the host's machine after its state change and speed were set.
		// The client reads it with a Nil sender ID.
		Message_Animal_Update update = new Message_Animal_Update(Messages.AINetworkBehaviourUpdate, host.networkBehaviour, 0, host);
		client.networkBehaviour.Deserialize(update, Steamworks.CSteamID.Nil);
		Assert.Same(clientHunt, client.currentState);
		Assert.Equal(1.5f, client.animController.GetFloat("Speed"));
		// Turning host mode off before the 400 frames lets the client ease toward the received
		// position. The check rounds to two decimal places.
		SetHost(false);
		Host.RunFrames(400);
		Assert.Equal(4.56f, clientRoot.transform.position.x, 2);
	}
}
