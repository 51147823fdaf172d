/*
 * Registers itself as the shared ObjectSpawnerManager and owns every ObjectSpawner beneath it.
 * Each frame it enables or disables them according to raft and game-mode state. Spawned floating
 * items sit under one parent transform, which it moves on world shifts. It also sends and receives
 * the network messages that keep spawns in sync. Awake must run before the spawners' Start
 * methods, which fetch the manager from ComponentManager; floatingObjectParent exists only after
 * this manager's Start.
 */
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectSpawnerManager : MonoBehaviour_Network, SceneEventInterface
{
	[HideInInspector]
	public Transform floatingObjectParent;
	[HideInInspector]
	public List<ObjectSpawner> spawners = new List<ObjectSpawner>();
	public ObjectSpawner_RaftDirection plankSpawner;
	public ObjectSpawner_RaftDirection itemSpawner;
	private Raft_Network network;
	private Raft raft;

	private void Awake()
	{
		ComponentManager<ObjectSpawnerManager>.Value = this;
		// Collects the child spawners once. Spawners added later are not included, and destroyed
		// ones are dropped in Update.
		this.spawners = base.GetComponentsInChildren<ObjectSpawner>().ToList<ObjectSpawner>();
	}

	private void Start()
	{
		this.floatingObjectParent = new GameObject("FloatingObjectParent").transform;
		this.raft = ComponentManager<Raft>.Value;
		this.network = ComponentManager<Raft_Network>.Value;
		// Only the host starting a new game assigns and registers this behaviour's network index.
		if (Raft_Network.IsHost && GameManager.IsInNewGame)
		{
			NetworkUpdateManager.SetIndexForBehaviour(this);
			NetworkUpdateManager.AddBehaviour(this);
		}
		WorldShiftManager.OnWorldShift += this.OnWorldShift;
	}

    protected override void OnDestroy()
	{
		base.OnDestroy();
		WorldShiftManager.OnWorldShift -= this.OnWorldShift;
	}

	private void Update()
	{
		// Spawners run only while the raft is moving, is not anchored, and the current game mode
		// allows spawning.
		bool enabled = this.raft.Moving && !this.raft.IsAnchored && GameModeValueManager.GetCurrentGameModeValue().enviromentalVariables.spawnObjects;
		for (int i = 0; i < this.spawners.Count; i++)
		{
			if (this.spawners[i] == null)
			{
				this.spawners.RemoveAt(i);
				// Steps back after RemoveAt so that the element shifted into slot i is not
				// skipped.
				i--;
			}
			else
			{
				this.spawners[i].enabled = enabled;
			}
		}
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		// Empties the static no-spawn-zone list at scene start, so zones from a previous scene do
		// not carry over.
		if (sceneEvent == SceneEvent.Start && ObjectSpawner_RaftDirection.NoSpawnZones != null)
		{
			ObjectSpawner_RaftDirection.NoSpawnZones.Clear();
		}
	}

	public void ClearAllSpawners(bool clearUsingNetwork)
	{
		foreach (ObjectSpawner objectSpawner in this.spawners)
		{
			objectSpawner.ClearItems(clearUsingNetwork);
		}
	}

	/// <summary>
	/// Fills the sea before play by spawning three rounds. Between rounds, the floating parent, and
	/// every item already under it, moves back by half the spawn distance. With a distance of 100,
	/// the first batch ends 100 units back, the second 50 back, and the third stays in place.
	/// </summary>
	public void PrewarmStart()
	{
		if (this.plankSpawner == null || this.itemSpawner == null || this.floatingObjectParent == null)
		{
			Debug.Log("Aborting PrewarmStart()");
			return;
		}
		float spawnDistanceFromRaft = this.plankSpawner.spawnDistanceFromRaft;
		this.plankSpawner.SpawnNewItems();
		this.itemSpawner.SpawnNewItems();
		Transform transform = this.floatingObjectParent;
		transform.position -= Vector3.forward * (spawnDistanceFromRaft / 2f);
		this.plankSpawner.SpawnNewItems();
		this.itemSpawner.SpawnNewItems();
		transform = this.floatingObjectParent;
		transform.position -= Vector3.forward * (spawnDistanceFromRaft / 2f);
		this.plankSpawner.SpawnNewItems();
		this.itemSpawner.SpawnNewItems();
		Helper.LogBuild("PrewarmStart() complete");
	}
	
	/// <summary>
	/// Moves items still under the floating parent back by the shift. Items that have been
	/// reparented are left alone.
	/// </summary>
	private void OnWorldShift(Vector3 shift)
	{
		foreach (ObjectSpawner objectSpawner in this.spawners)
		{
			foreach (PickupItem_Networked pickupItem_Networked in objectSpawner.spawnedObjects)
			{
				if (pickupItem_Networked.transform.parent == this.floatingObjectParent)
				{
					pickupItem_Networked.transform.position -= shift;
				}
			}
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_ObjectSpawnerManager, this);
	}

	/// <summary>
	/// Queues a create message that holds every spawner's current items.
	/// </summary>
	public override void Serialize_Create()
	{
		this.AddMessage(new Message_SpawnerManager_Create(Messages.ObjectSpawner_Create, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type == Messages.ObjectSpawner_Create)
		{
			RGD_FloatingItem[] floatingItems = (msg as Message_SpawnerManager_Create).floatingItems;
			for (int i = 0; i < floatingItems.Length; i++)
			{
				RGD_FloatingItem rgd_FloatingItem = floatingItems[i];
				// Spawners are matched by UniqueIndex, compared through long across the uint and
				// numeric types. Records with no matching spawner or spawnable are skipped
				// silently.
				ObjectSpawner objectSpawner = this.spawners.Find((ObjectSpawner s) => (long)(ulong)s.UniqueIndex == (long)rgd_FloatingItem.spawnerIndex);
				if (!(objectSpawner == null))
				{
					SpawnableFloatingObject spawnableFromIndex = objectSpawner.GetSpawnableFromIndex(rgd_FloatingItem.uniqueSpawnableIndex);
					if (spawnableFromIndex != null)
					{
						objectSpawner.SpawnItem(rgd_FloatingItem.Position.Value, rgd_FloatingItem.Rotation.Value, spawnableFromIndex, rgd_FloatingItem.floatingObjectIndex, rgd_FloatingItem.behaviourIndex, rgd_FloatingItem.poolDuplicateIndex);
					}
				}
			}
		}
		else if (type == Messages.ObjectSpawner_SpawnItem)
		{
			Message_ObjectSpawner_SpawnItem msgSpawn = msg as Message_ObjectSpawner_SpawnItem;
			ObjectSpawner spawner = this.spawners.Find((ObjectSpawner s) => s.UniqueIndex == msgSpawn.uniqueSpawnerIndex);
			if (spawner != null)
			{
				SpawnableFloatingObject spawnable = spawner.GetSpawnableFromIndex(msgSpawn.uniqueSpawnableIndex);
				if (spawnable != null)
				{
					spawner.SpawnItem(msgSpawn.SpawnPosition, msgSpawn.SpawnRotation, spawnable, msgSpawn.spawnedObjectIndex, msgSpawn.spawnedBehaviourIndex, msgSpawn.poolDuplicateIndex);
				}
			}
		}
		// Returns false for every message type, including the two handled above.
		return false;
	}
}
