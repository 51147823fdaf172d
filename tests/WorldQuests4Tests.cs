/*
 * Tests for world puzzles and NPC features: cooling rods, taped wires, the powered claw, NPC
 * dialogue, character unlocks, restored world events and the elevator. Each test builds its
 * objects with the SceneFile helpers and the WorldQuests3Tests helpers, wires private fields with
 * Set, activates the roots and runs one or more host frames. It then drives the puzzle through the
 * same network entry points a player's input reaches: SendOnInteractNetwork, Deserialize of a
 * button press, or an RPC. Dispose resets the static GameModeValueManager state that every test
 * leaves behind.
 */
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UltimateWater;
using UnityEngine;
using Xunit;
using static Engine;

// Cooling, tape and claw challenges, character unlock, dialogue.
public class WorldQuests4Tests : System.IDisposable
{
	/// <summary>
	/// xUnit calls this after each test; GameModeValueManager keeps its setup flag and difficulty
	/// in statics, so they are cleared here to let the next test set them up again.
	/// </summary>
	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
	}

	[Fact]
	public void CoolingStationFinishesItsQuestWhenAllRodsAreInAndClearsRadiationAfterTheReactor()
	{
		// The three quests are registered as unfinished, so the station can finish the first one
		// itself and the test can finish the reactor quest later.
		Network_Player player = WorldQuests3Tests.Player();
		WorldQuests3Tests.Quests(QuestType.TemperanceCoolingRodsInserted, QuestType.TemperanceCoolingLeverPulled, QuestType.TemperanceReactorComplete);
		QuestInteractable[] rods = { WorldQuests3Tests.Slot("Rod1", 1), WorldQuests3Tests.Slot("Rod2", 1) };
		GameObject station = SceneFile.Root("CoolingStation");
		CoolingChallenge cooling = SceneFile.Add<CoolingChallenge>(station);
		TextMeshPro screen = SceneFile.Add<TextMeshPro>(SceneFile.Child(station, "Screen"));
		GameObject radiation = SceneFile.Child(station, "Radiation");
		Set(cooling, "childSlots", rods);
		Set(cooling, "objectsToDisableAfterChallenge", new[] { radiation });
		Set(cooling, "leverRenderer", SceneFile.Add<MeshRenderer>(station));
		Set(cooling, "screenTextMesh", screen);
		Set(cooling, "term_insertRods", "InsertRods");
		Set(cooling, "term_valvesShut", "ValvesShut");
		Set(cooling, "term_success", "Success");
		Set(cooling, "alarmTimer", new TimerEventer(1f));
		Set(cooling, "questToCompleteOnDone", QuestType.TemperanceCoolingRodsInserted);
		Set(cooling, "coolingStationLever", WorldQuests3Tests.Slot("Lever", 1));
		// All fields are set while the station is inactive, so its start-up code sees them once it
		// is activated here.
		station.SetActive(true);
		Host.RunFrames(1);

		// With one of two rods in, the screen still asks for rods; the second rod finishes the
		// station's quest and switches the text to the valves message.
		rods[0].SendOnInteractNetwork(player);
		Assert.Equal("InsertRods", screen.text);
		rods[1].SendOnInteractNetwork(player);
		Assert.True(QuestProgressTracker.HasFinishedQuest(QuestType.TemperanceCoolingRodsInserted));
		Assert.Equal("ValvesShut", screen.text);
		// Finishing the reactor quest by RPC, not by any station input, is what brings up the
		// success text.
		QuestProgressTracker.FinishQuestRPC(QuestType.TemperanceReactorComplete);
		Assert.Equal("Success", screen.text);
		// Radiation is still on after 170 frames and off by 180, so it is cleared on a delay after
		// the reactor quest and not at the same moment.
		Host.RunFrames(170);
		Assert.True(radiation.activeSelf);
		Host.RunFrames(10);
		Assert.False(radiation.activeSelf);
	}

	[Fact]
	public void TapedWiresStopTheElectrifiedWaterAndItsSound()
	{
		Network_Player player = WorldQuests3Tests.Player();
		// An active Water with a Network_Water is placed in the scene before the room is built.
		GameObject sea = SceneFile.Root("Water");
		SceneFile.Add<Water>(sea);
		SceneFile.Add<Network_Water>(sea);
		sea.SetActive(true);
		QuestInteractable[] tapes = { WorldQuests3Tests.Slot("Tape1", 1), WorldQuests3Tests.Slot("Tape2", 1) };
		GameObject room = SceneFile.Root("FloodedRoom");
		TapeChallenge tape = SceneFile.Add<TapeChallenge>(room);
		// With both durations at 1 second the intervaller keeps switching, yet the sound must stay
		// off once the challenge is done.
		Intervaller intervaller = SceneFile.Add<Intervaller>(room);
		Set(intervaller, "activeDuration", 1f);
		Set(intervaller, "inactiveDuration", 1f);
		tape.intervaller_electricity = intervaller;
		EnvironmentLightAffector affector = SceneFile.Add<EnvironmentLightAffector>(room);
		affector.targetLight = SceneFile.Add<Light>(room);
		StudioEventEmitter emitter = SceneFile.Add<StudioEventEmitter>(SceneFile.Child(room, "Sound"));
		emitter.Event = "event:/Water/Electric";
		DamageArea damage = SceneFile.Add<DamageArea>(room);
		Set(tape, "environmentLightAffector", affector);
		Set(tape, "tapeInteractables", tapes);
		Set(tape, "emitter_ElectricityWater", emitter);
		Set(tape, "damageArea", damage);
		int completed = 0;
		tape.OnChallengeCompleted += () => completed++;
		room.SetActive(true);
		// Three frames let the emitter start, so the first assert has a playing sound to check.
		Host.RunFrames(3);

		Assert.True(emitter.IsPlaying());
		tapes[0].SendOnInteractNetwork(player);
		// One tape of two leaves the damage area on; only the last tape completes the challenge.
		Assert.True(damage.enabled);
		tapes[1].SendOnInteractNetwork(player);
		Assert.True(tape.ChallengeComplete);
		Assert.False(damage.enabled || emitter.IsPlaying());
		// After 100 more frames the intervaller has not started the sound again, and the
		// completion event has fired once.
		Host.RunFrames(100);
		Assert.False(emitter.IsPlaying());
		Assert.Equal(1, completed);
	}

	[Fact]
	public void ClawNeedsPowerThenMovesByButtonsAndCarriesACrateToAnotherSlot()
	{
		Network_Player player = WorldQuests3Tests.Player();
		// The generator quest starts unfinished, so at first the claw has no power.
		WorldQuests3Tests.Quests(QuestType.TangaroaGeneratorRepaired);
		GameObject room = SceneFile.Root("ClawRoom");
		room.transform.position = new Vector3(20f, 0f, 20f);
		ClawChallenge claw = SceneFile.Add<ClawChallenge>(room);
		AreaZone_PlayerCounter area = SceneFile.Add<AreaZone_PlayerCounter>(SceneFile.Child(room, "Area"));
		// The room is moved to x = 20 and the area stretched to 2 along x before the claw reads
		// its layout.
		area.transform.localScale = new Vector3(2f, 1f, 1f);
		GameObject horizontal = SceneFile.Child(room, "Horizontal");
		GameObject vertical = SceneFile.Child(horizontal, "Vertical");
		GameObject hook = SceneFile.Child(vertical, "Claw");
		GameObject crates = SceneFile.Child(room, "Crates");
		GameObject crate = SceneFile.Child(crates, "Crate");
		// The crate sits at local (0.5, 0, 0.5) under Crates and has a collider and a liftable
		// marker; it is the only entry in liftableObjects.
		crate.transform.localPosition = new Vector3(0.5f, 0f, 0.5f);
		SceneFile.Add<BoxCollider>(crate);
		SceneFile.Add<ClawChallengeLiftableObject>(crate);
		Set(claw, "clawArea", area);
		Set(claw, "clawTransformHorizontal", horizontal.transform);
		Set(claw, "clawTransformVertical", vertical.transform);
		Set(claw, "clawTransform", hook.transform);
		Set(claw, "liftCrateParent", SceneFile.Child(hook, "Hold").transform);
		Set(claw, "liftableObjectsParent", crates.transform);
		Set(claw, "liftableObjects", new List<ClawChallengeLiftableObject> { crate.GetComponent<ClawChallengeLiftableObject>() });
		room.SetActive(true);
		Host.RunFrames(1);

		// Without power the press is still accepted (Deserialize returns true), but the horizontal
		// carriage stays at the room's x of 20.
		Assert.True(claw.Deserialize(WorldQuests3Tests.Press(claw, 1, player), player.steamID));
		Assert.Equal(20f, horizontal.transform.position.x, 3);
		QuestProgressTracker.FinishQuestRPC(QuestType.TangaroaGeneratorRepaired);
		// Button 4 on a powered claw lowers it and grabs the crate within 120 frames.
		Assert.True(claw.Deserialize(WorldQuests3Tests.Press(claw, 4, player), player.steamID));
		Host.RunFrames(120);
		Assert.True(claw.IsLifting);
		// Button 1 then moves the carriage from x 20 to 21.5 within 60 frames while it carries the
		// crate.
		claw.Deserialize(WorldQuests3Tests.Press(claw, 1, player), player.steamID);
		Host.RunFrames(60);
		Assert.Equal(21.5f, horizontal.transform.position.x, 3);
		// Pressing 4 again drops the crate: it ends at local (1.5, 0, 0.5), one unit along x from
		// where it began, and is back under the Crates parent instead of the claw's Hold.
		claw.Deserialize(WorldQuests3Tests.Press(claw, 4, player), player.steamID);
		Host.RunFrames(60);
		Assert.False(claw.IsLifting);
		Assert.Equal(new Vector3(1.5f, 0f, 0.5f), crate.transform.localPosition);
		Assert.Same(crates.transform, crate.transform.parent);
	}

	/// <summary>
	/// Builds voice data holding one line whose name and localization term are both the given
	/// words; start and end delays are zero, so timing comes only from the refreshed line duration.
	/// </summary>
	static SO_VoiceData Voice(string words)
	{
		SO_VoiceLine line = ScriptableObject.CreateInstance<SO_VoiceLine>();
		line.name = words;
		line.localizationTerm = words;
		line.RefreshDuration();
		SO_VoiceData data = ScriptableObject.CreateInstance<SO_VoiceData>();
		data.startDelay = 0f;
		data.endDelay = 0f;
		data.voiceLines = new List<SO_VoiceLine> { line };
		data.RefreshVoicelineDurations();
		return data;
	}

	static Dialogue Speaker(GameObject go, params SO_VoiceData[] voices)
	{
		// A CoroutineManager object is created next to each Dialogue the helpers build.
		new GameObject("Coroutines").AddComponent<CoroutineManager>();
		Dialogue dialogue = SceneFile.Add<Dialogue>(go);
		dialogue.voiceDatas = new List<SO_VoiceData>(voices);
		return dialogue;
	}

	[Fact]
	public void HostPlaysAnNpcsVoiceDataInOrderAlsoWhenAClientAsksForTheNext()
	{
		Network_Player player = WorldQuests3Tests.Player();
		GameObject npc = SceneFile.Root("Npc");
		Dialogue dialogue = Speaker(npc, Voice("hello there"), Voice("good bye"));
		DialogueMessageForwarder forwarder = SceneFile.Add<DialogueMessageForwarder>(npc);
		Set(forwarder, "dialogue", dialogue);
		// The dialogue and its forwarder point at each other, so host playback and client requests
		// go through the same object.
		Set(dialogue, "networkBehaviourID", forwarder);
		List<string> lines = new List<string>();
		dialogue.OnVoiceLinePlayed += line => lines.Add(line.name);
		npc.SetActive(true);
		Host.RunFrames(1);

		// The host starts the first line; after 200 frames it has ended and nothing is playing.
		dialogue.PlayNextVoice_Networked(player);
		Host.RunFrames(200);
		Assert.False(dialogue.IsVoiceActive);
		// A client request with index -1 asks for the next voice data rather than a given one; the
		// forwarder accepts it and the second line starts within one frame.
		Message_Dialogue ask = new Message_Dialogue(Messages.Dialogue, player.Network.NetworkIDManager, player.steamID, forwarder.ObjectIndex, -1);
		Assert.True(forwarder.Deserialize(ask, player.steamID));
		Host.RunFrames(1);
		Assert.True(dialogue.IsVoiceActive);
		// The played-line event saw both lines in list order.
		Assert.Equal(new[] { "hello there", "good bye" }, lines);
	}

	[Fact]
	public void CharacterMeetingAtTheEndOfItsQuestUnlocksTheCharacterAndLeavesTheReplaySphere()
	{
		Network_Player player = WorldQuests3Tests.Player();
		// The achievement stat is static, so it is reset before the unlock is checked.
		AchievementHandler.Stat_test_2 = 0;
		SO_Character character = ScriptableObject.CreateInstance<SO_Character>();
		character.index = 2;
		// The character sits at list position 2, matching its index of 2.
		CharacterManager.SO_Characters = new List<SO_Character> { null, null, character };
		GameObject notices = SceneFile.Root("Notifications");
		NotificationManager manager = SceneFile.Add<NotificationManager>(notices);
		// The notification manager is disabled, so the unlock notice stays queued in infoQue where
		// the test can count it.
		manager.enabled = false;
		Notification_CharacterUnlock notice = SceneFile.Add<Notification_CharacterUnlock>(SceneFile.Child(notices, "Character"));
		notice.identifier = "Character";
		Set(manager, "notifications", new List<Notification> { notice });
		notices.SetActive(true);
		QuestInteractable altar = WorldQuests3Tests.Slot("Altar", 1);
		GameObject room = SceneFile.Root("CharacterRoom");
		CharacterUnlock unlock = SceneFile.Add<CharacterUnlock>(room);
		// The character model starts inactive and is shown only by the unlock sequence.
		GameObject model = SceneFile.Child(room, "Model", false);
		GameObject sphere = SceneFile.Child(room, "ReplaySphere");
		HeadTrackingIK ik = SceneFile.Add<HeadTrackingIK>(model);
		Set(ik, "snapRotationRoot", model.transform);
		Animator box = SceneFile.Add<Animator>(SceneFile.Child(room, "Box"));
		Set(unlock, "questInteractable", altar);
		Set(unlock, "characterToUnlock", character);
		Set(unlock, "dialogue", Speaker(model, Voice("at last")));
		Set(unlock, "replaySphere", sphere);
		Set(unlock, "characterModel", model);
		Set(unlock, "characterAnimator", SceneFile.Add<Animator>(model));
		Set(unlock, "objectAnimator", box);
		Set(unlock, "headTrackingIK", ik);
		// All four timings are set to 0.1 so the whole sequence fits in the frames run below.
		foreach (string delay in new[] { "fadeSpeed", "startTalkingDelay", "objectAnimationDelay", "endTalkingDelay" })
		{
			Set(unlock, delay, 0.1f);
		}
		room.SetActive(true);
		Host.RunFrames(1);

		altar.SendOnInteractNetwork(player);
		// After 50 frames the model is shown and the character is unlocked, but the stat has not
		// moved yet.
		Host.RunFrames(50);
		Assert.True(model.activeSelf && unlock.Unlocked);
		Assert.Equal(0, AchievementHandler.Stat_test_2);
		// 300 frames later the sequence has ended: stat at 1, one notice queued, box open, model
		// hidden and the replay sphere shown.
		Host.RunFrames(300);
		Assert.Equal(1, AchievementHandler.Stat_test_2);
		Assert.Single(notice.infoQue);
		Assert.True(box.GetBool("Open"));
		Assert.False(model.activeSelf);
		Assert.True(sphere.activeSelf);
	}

	// A joining client (or a loaded world) restores the host's events; each counts down afresh.
	[Fact]
	public void RestoredWorldEventWaitsAFullIntervalBeforeItStarts()
	{
		Network_Player player = WorldQuests3Tests.Player();
		SO_WorldEvent data = ScriptableObject.CreateInstance<SO_WorldEvent>();
		// One second between bird events.
		data.timeBetweenEvents = new Interval_Float(1f);
		Host.RegisterAsset("WorldEvents/Birds", data);
		GameObject prefab = SceneFile.Prefab("BirdPack");
		AI_NetworkBehaviour pack = SceneFile.Add<AI_NetworkBehaviour>(prefab);
		pack.behaviourType = AI_NetworkBehaviourType.BirdPack;
		pack.networkEntity = SceneFile.Add<Network_Entity>(prefab);
		pack.networkEntity.stat_health = SceneFile.Add<Stat_Health>(prefab);
		GameObject scene = SceneFile.Root("World");
		Set(SceneFile.Add<Network_Host_Entities>(scene), "AINetworkBehaviourPrefabs", new[] { pack });
		SceneFile.Add<WorldEventManager>(scene);
		scene.SetActive(true);
		Message_WorldEvent_Create create = new Message_WorldEvent_Create(Messages.WorldEvent_Create, player.Network.NetworkIDManager);

		// The manager has run for 40 frames before the restore, so this test shows the timer
		// starts again at the restore instead of carrying on from that head start.
		Host.RunFrames(40);
		create.RestoreWorldEvents();
		Host.RunFrames(40);
		// The only behaviour found here is the inactive prefab; 40 frames after the restore no
		// pack has spawned.
		Assert.Single(Object.FindObjectsOfType<AI_NetworkBehaviour>(true));
		Host.RunFrames(15);
		// 15 more frames bring a spawned pack beside the prefab.
		Assert.Equal(2, Object.FindObjectsOfType<AI_NetworkBehaviour>(true).Length);
	}

	[Fact]
	public void WorkingElevatorCarriesThePlayerToTheChosenFloorAndOpensItsDoor()
	{
		Network_Player player = WorldQuests3Tests.Player();
		// The player is put on the LocalPlayer layer at y = 1 inside the floor-0 box, and its
		// water float bounds are turned off.
		player.gameObject.layer = LayerMask.NameToLayer("LocalPlayer");
		player.transform.position = new Vector3(0f, 1f, 0f);
		player.GetComponent<WaterFloatOxygenBounds>().enabled = false;
		GameObject shaft = SceneFile.Root("Elevator");
		Elevator elevator = SceneFile.Add<Elevator>(shaft);
		GameObject cab = SceneFile.Child(shaft, "Cab");
		ElevatorFloor[] floors = new ElevatorFloor[2];
		for (int i = 0; i < floors.Length; i++)
		{
			GameObject floorGo = SceneFile.Child(shaft, "Floor" + i);
			// Floors are 10 units apart (y = 0 and 10), each with a 3-unit box, its own door
			// animator and its own transform as the teleport point.
			floorGo.transform.localPosition = new Vector3(0f, 10f * i, 0f);
			floors[i] = SceneFile.Add<ElevatorFloor>(floorGo);
			floors[i].teleportPoint = floorGo.transform;
			floors[i].gizmoBox = SceneFile.Add<GizmoBox>(floorGo);
			floors[i].gizmoBox.size = new Vector3(3f, 3f, 3f);
			floors[i].displayFloorNumber = i;
			Set(floors[i], "doorAnimator", SceneFile.Add<Animator>(floorGo));
		}
		Set(elevator, "floors", floors);
		Set(elevator, "transformToMove", cab.transform);
		Set(elevator, "timePerFloor", 0.5f);
		elevator.isFunctioning = false;
		shaft.SetActive(true);
		Host.RunFrames(1);
		Animator[] doors = { floors[0].GetComponent<Animator>(), floors[1].GetComponent<Animator>() };

		// While the elevator is not functioning, pressing for floor 1 leaves it on floor 0.
		elevator.Deserialize(WorldQuests3Tests.Press(elevator, 1, player), player.steamID);
		Host.RunFrames(60);
		Assert.Equal(0, elevator.CurrentFloor);
		elevator.isFunctioning = true;
		elevator.Deserialize(WorldQuests3Tests.Press(elevator, 1, player), player.steamID);
		// Once the elevator works, the press closes floor 0's door at once.
		Assert.False(doors[0].GetBool("Open"));
		Host.RunFrames(40);
		Assert.Equal(1, elevator.CurrentFloor);
		Assert.Equal(10f, cab.transform.localPosition.y, 3);
		// The cab moved 10 up, and the player went from y 1 to 11, keeping its 1-unit offset on
		// the trip.
		Assert.Equal(11f, player.transform.position.y, 3);
		Assert.True(doors[1].GetBool("Open"));
	}
}
