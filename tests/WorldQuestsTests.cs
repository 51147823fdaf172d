/*
 * Host-side tests for quest interactables, quest progress, notes, bird world events, the
 * raft-direction item spawner and voice line timing. Each test starts from Engine.Fresh, and most
 * call Hosting so this peer acts as host with the network objects in place. Static state a test
 * depends on (quest data, unlocked notes, no-spawn zones) is cleared before the object under test
 * is built. Objects are built inactive, given their fields, then activated so their start-up code
 * sees them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Engine;

public class WorldQuestsTests
{
	// The session's network objects, as the main scene has them; this peer hosts.
	static void Hosting()
	{
		SetHost(true);
		new GameObject("Network").AddComponent<Raft_Network>();
		new GameObject("NetworkIDManager").AddComponent<NetworkIDManager>();
	}

	// A quest door (inactive until its fields are set, as a prefab) with an on/off component.
	static QuestInteractable Door(int maxState, QuestInteractable_TriggeredAt at, int index, GameObject target)
	{
		GameObject door = new GameObject("Door");
		door.SetActive(false);
		QuestInteractable quest = door.AddComponent<QuestInteractable>();
		Set(quest, "maxObjectStateIndex", maxState);
		QuestInteractableComponent_ObjectOnOff onOff = door.AddComponent<QuestInteractableComponent_ObjectOnOff>();
		// The component watches a single interaction index and the trigger kind passed in, and
		// turns the target on when it fires.
		onOff.dataComponents.Add(new QuestInteractable_ComponentData_ObjectOnOff { triggeredAt = at, interactionIndex = index, gameObjects = new[] { target } });
		door.SetActive(true);
		return quest;
	}

	[Fact]
	public void QuestInteractableStepsStateIndexAndRunsItsComponentsUntilMax()
	{
		Engine.Fresh();
		Hosting();
		GameObject light = new GameObject("Light");
		light.SetActive(false);
		// Max state 2, firing on success at interaction index 1.
		QuestInteractable quest = Door(2, QuestInteractable_TriggeredAt.TRIGGER_SUCCESS, 1, light);
		Host.RunFrames(1);
		Assert.False(light.activeSelf);

		// The first interaction takes the state from 0 to 1, which matches index 1 and turns the
		// light on.
		quest.SendOnInteractNetwork();
		Assert.Equal(1, quest.CurrentObjectStateIndex);
		Assert.True(light.activeSelf);
		light.SetActive(false);
		// The second interaction reaches state 2, which is not index 1, so the light stays off; at
		// the maximum the quest can no longer be used.
		quest.SendOnInteractNetwork();
		Assert.Equal(2, quest.CurrentObjectStateIndex);
		Assert.False(light.activeSelf);
		Assert.False(quest.CanStillBeInteractedWith);
		// Interacting past the maximum leaves the state index at 2.
		quest.SendOnInteractNetwork();
		Assert.Equal(2, quest.CurrentObjectStateIndex);
	}

	[Fact]
	public void ComponentTriggeredAtBothReactsToSuccessAndFail()
	{
		Engine.Fresh();
		Hosting();
		GameObject light = new GameObject("Light");
		light.SetActive(false);
		// Index -1 is passed so that the component fires on either outcome.
		QuestInteractable quest = Door(3, QuestInteractable_TriggeredAt.TRIGGER_BOTH, -1, light);
		Host.RunFrames(1);
		light.SetActive(false);
		quest.SendOnInteractNetwork();
		Assert.True(light.activeSelf);
		light.SetActive(false);
		// Interact with false, the failing case, also turns the light on.
		quest.Interact(null, false);
		Assert.True(light.activeSelf);
	}

	[Fact]
	public void QuestProgressCompletesOnceAtTheRequiredCount()
	{
		Engine.Fresh();
		Hosting();
		QuestData data = ScriptableObject.CreateInstance<QuestData>();
		data.quest = QuestType.BalboaRelayStation1;
		// Two progress steps are required for this quest.
		data.progressCountRequired = 2;
		Host.RegisterAsset("QuestData/Relay1", data);
		// The static questData field is cleared, then the tracker is reset and put through its
		// awake and start calls, so it works from the asset registered just above.
		typeof(QuestProgressTracker).GetField("questData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		QuestProgressTracker.Reset();
		QuestProgressTracker.AwakeCall();
		QuestProgressTracker.StartCall();
		int completed = 0;
		QuestProgressTracker.GetQuestByType(QuestType.BalboaRelayStation1).OnQuestComplete += () => completed++;

		QuestProgressTracker.ProgressQuestRPC(QuestType.BalboaRelayStation1);
		Assert.Equal(1, QuestProgressTracker.GetQuestProgress(QuestType.BalboaRelayStation1));
		Assert.False(QuestProgressTracker.HasFinishedQuest(QuestType.BalboaRelayStation1));
		// The second progress step and the finish RPC together raise the completion event once,
		// and this quest becomes the only unlocked index.
		QuestProgressTracker.ProgressQuestRPC(QuestType.BalboaRelayStation1);
		QuestProgressTracker.FinishQuestRPC(QuestType.BalboaRelayStation1);
		Assert.True(QuestProgressTracker.HasFinishedQuest(QuestType.BalboaRelayStation1));
		Assert.Equal(1, completed);
		Assert.Equal(new[] { (int)QuestType.BalboaRelayStation1 }, QuestProgressTracker.GetUnlockedQuestsIndexes());
	}

	[Fact]
	public void NoteUnlocksOnceOnTheHost()
	{
		Engine.Fresh();
		Hosting();
		// No local player is set, and the static unlocked list starts empty.
		ComponentManager<Network_Player>.Value = null;
		NoteBook.unlockedNoteBookIndexes.Clear();
		NoteBook book = new GameObject("NoteBook").AddComponent<NoteBook>();
		Host.RunFrames(1);
		List<uint> unlocked = new List<uint>();
		NoteBook.OnIndexUnlock += i => unlocked.Add(i);

		book.UnlockSpecificNoteNetworked(7, false);
		// Unlocking note 7 twice stores it once and raises the unlock event once.
		book.UnlockSpecificNoteNetworked(7, false);
		Assert.Equal(new[] { 7 }, NoteBook.unlockedNoteBookIndexes);
		Assert.Equal(new uint[] { 7 }, unlocked);
	}

	[Fact]
	public void BirdEventSpawnsAPackOnItsTimerUntilTurnedOff()
	{
		Engine.Fresh();
		Hosting();
		SO_WorldEvent data = ScriptableObject.CreateInstance<SO_WorldEvent>();
		data.eventType = WorldEventType.Birds;
		data.timeBetweenEvents = new Interval_Float(1f);
		Host.RegisterAsset("WorldEvents/Birds", data);
		GameObject prefab = new GameObject("BirdPack");
		prefab.SetActive(false);
		AI_NetworkBehaviour pack = prefab.AddComponent<AI_NetworkBehaviour>();
		pack.behaviourType = AI_NetworkBehaviourType.BirdPack;
		pack.networkEntity = prefab.AddComponent<Network_Entity>();
		pack.networkEntity.stat_health = prefab.AddComponent<Stat_Health>();
		GameObject hostGo = new GameObject("Entities");
		hostGo.SetActive(false);
		// The host entities component gets the pack prefab while inactive, then is activated.
		Set(hostGo.AddComponent<Network_Host_Entities>(), "AINetworkBehaviourPrefabs", new[] { pack });
		hostGo.SetActive(true);
		WorldEventManager manager = new GameObject("WorldEvents").AddComponent<WorldEventManager>();

		// Packs() also finds the inactive prefab, so a single result here means nothing has
		// spawned yet.
		Host.RunFrames(45);
		Assert.Single(Packs());
		Host.RunFrames(10);
		// The spawned pack is placed at height 100 and 600 units from the origin on the XZ plane.
		AI_NetworkBehaviour spawned = Assert.Single(Packs(), p => p != pack);
		Assert.Equal(100f, spawned.transform.position.y);
		Assert.Equal(600f, spawned.transform.position.DistanceXZ(Vector3.zero), 2);
		// With birds turned off, 100 more frames spawn nothing, so the count stays at 2.
		manager.SetWorldEventEnabledNetworked(WorldEventType.Birds, false);
		Host.RunFrames(100);
		Assert.Equal(2, Packs().Length);
	}

	static AI_NetworkBehaviour[] Packs()
	{
		// Includes inactive objects, so the prefab itself is always counted.
		return UnityEngine.Object.FindObjectsOfType<AI_NetworkBehaviour>(true);
	}

	[Fact]
	public void RaftDirectionSpawnerPlacesFloatingItemsAheadOfTheRaftOutsideNoSpawnZones()
	{
		Engine.Fresh();
		Hosting();
		// The no-spawn zone list is static and is emptied so zones from other tests do not block
		// spawning.
		ObjectSpawner_RaftDirection.NoSpawnZones.Clear();
		GameObject raftGo = new GameObject("Raft");
		Rigidbody body = raftGo.AddComponent<Rigidbody>();
		raftGo.SetActive(false);
		Raft raft = raftGo.AddComponent<Raft>();
		Set(raft, "body", body);
		// The raft component is disabled while it sits at (10, 0.5, 20) moving +z at 2 per second.
		raft.enabled = false;
		raftGo.SetActive(true);
		raftGo.transform.position = new Vector3(10f, 0.5f, 20f);
		body.velocity = new Vector3(0f, 0f, 2f);
		GameObject plank = new GameObject("Plank");
		plank.SetActive(false);
		plank.AddComponent<PickupItem_Networked>();

		GameObject managerGo = new GameObject("ObjectSpawnerManager");
		managerGo.SetActive(false);
		ObjectSpawnerManager manager = managerGo.AddComponent<ObjectSpawnerManager>();
		GameObject spawnerGo = new GameObject("Planks");
		spawnerGo.transform.SetParent(managerGo.transform);
		ObjectSpawner_RaftDirection spawner = spawnerGo.AddComponent<ObjectSpawner_RaftDirection>();
		spawner.spawnableObjects = new List<SpawnableFloatingObject> { new SpawnableFloatingObject { prefab = plank, minRotation = Vector3.zero, maxRotation = Vector3.zero } };
		// Minimum and maximum of 3 make every batch exactly three items.
		Set(spawner, "spawnAmount", new Interval_Int { minValue = 3, maxValue = 3 });
		manager.plankSpawner = spawner;
		managerGo.SetActive(true);
		Host.RunFrames(1);

		spawner.SpawnNewItems();
		Assert.Equal(3, spawner.spawnedObjects.Count);
		foreach (PickupItem_Networked item in spawner.spawnedObjects)
		{
			Vector3 p = item.transform.position;
			Assert.Same(manager.floatingObjectParent, item.transform.parent);
			// Items sit at y 0, not at the raft's 0.5; z in 95 to 145 is 75 to 125 ahead of the
			// raft's z of 20, and x in -40 to 60 is within 50 of its x of 10.
			Assert.Equal(0f, p.y);
			Assert.InRange(p.z, 95f, 145f);
			Assert.InRange(p.x, -40f, 60f);
		}
		// A zone of radius 1000 around the origin covers the whole area ahead of the raft, and
		// after a second call the spawned count still reads 3.
		new GameObject("Island").AddComponent<ObjectSpawnerNoSpawnZone>().radius = 1000f;
		spawner.SpawnNewItems();
		Assert.Equal(3, spawner.spawnedObjects.Count);
	}

	[Fact]
	public void VoiceLineWithoutAudioKeyTakesItsDurationFromTheSubtitle()
	{
		Engine.Fresh();
		SO_VoiceLine line = ScriptableObject.CreateInstance<SO_VoiceLine>();
		// There is no audio key, so the duration comes from the localization term, plus an end
		// delay of 0.5.
		Set(line, "endDelay", 0.5f);
		line.localizationTerm = "one two three four five six seven eight nine ten eleven twelve";
		line.RefreshDuration();
		// A twelve-word subtitle lasts 4.7 seconds.
		Assert.Equal(4.7f, line.Duration, 3);
		line.localizationTerm = "one two";
		line.RefreshDuration();
		// A two-word subtitle still lasts 3.5 seconds.
		Assert.Equal(3.5f, line.Duration, 3);
	}
}
