/*
 * Spawns floating pickups from a weighted list of spawnables and tracks them in spawnedObjects. An
 * object can come from a named pool, an asset-bundle landmark, an addressable landmark or a plain
 * prefab. On the host, SpawnItemNetwork picks the spawnable, rotation, indices and duplicate
 * variant, spawns locally through SpawnItem, and then sends those exact values to the other peers.
 * The peers run SpawnItem with the values they receive, so every peer builds the same object.
 * Start resolves the shared managers from ComponentManager. SpawnItemNetwork also re-resolves a
 * few of them in case it runs first.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
	public Action<GameObject> OnSpawn;
	public Action<GameObject> OnRemoveSpawn;
	public uint UniqueIndex;
	public List<SpawnableFloatingObject> spawnableObjects;
	/// <summary>
	/// Holds every pickup this spawner produced that has a PickupItem_Networked component. The
	/// duplicate check, removal and world-shift code all rely on it.
	/// </summary>
	public List<PickupItem_Networked> spawnedObjects = new List<PickupItem_Networked>();
	/// <summary>
	/// When false on the host, no object or behaviour index is handed out or assigned. The indices
	/// the spawned component already has are read back and sent instead.
	/// </summary>
	public bool setIndexOnSpawn = true;
	protected ObjectSpawnerManager objectSpawnerManager;
	protected Raft_Network network;
	protected AssetBundleHooker assetBundleHooker;
	protected SceneLoader sceneLoader;
	private PoolManager poolManager;

	protected virtual void Start()
	{
		this.objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
		this.poolManager = ComponentManager<PoolManager>.Value;
		this.network = ComponentManager<Raft_Network>.Value;
		this.assetBundleHooker = ComponentManager<AssetBundleHooker>.Value;
		this.sceneLoader = ComponentManager<SceneLoader>.Value;
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// Editor-time step that caches how many duplicates each pooled spawnable's pool has. Non-pool
	/// entries, and pool entries when no PoolManager is found, get -1.
	/// </summary>
	private void OnValidate()
	{
		if (this.spawnableObjects == null)
		{
			return;
		}
		PoolManager x = null;
		for (int i = 0; i < this.spawnableObjects.Count; i++)
		{
			SpawnableFloatingObject spawnableFloatingObject = this.spawnableObjects[i];
			if (spawnableFloatingObject.typeToSpawn == ObjectSpawnType.Pool && !string.IsNullOrEmpty(spawnableFloatingObject.poolName))
			{
				if (x == null)
				{
					x = FindObjectOfType<PoolManager>();
				}
				if (x != null)
				{
					spawnableFloatingObject.poolDuplicateCount = x.GetDuplicatePoolCount(spawnableFloatingObject.poolName);
				}
				else
				{
					spawnableFloatingObject.poolDuplicateCount = -1;
				}
			}
			else
			{
				spawnableFloatingObject.poolDuplicateCount = -1;
			}
		}
	}

	public SpawnableFloatingObject GetSpawnableFromIndex(uint uniqueSpawnableIndex)
	{
		return this.spawnableObjects.Find((SpawnableFloatingObject s) => s.uniqueIndex == uniqueSpawnableIndex);
	}

	/// <summary>
	/// Compares through long so that the uint index and the int argument match numerically. A
	/// negative argument never matches.
	/// </summary>
	public PickupItem_Networked GetSpawnedObjectFromObjectIndex(int objectIndex)
	{
		foreach (PickupItem_Networked item in this.spawnedObjects)
		{
			if (item != null && (long)(ulong)item.ObjectIndex == (long)objectIndex)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Builds one object from the given values without choosing anything. The host and remote peers
	/// both call it with identical arguments. It returns null when nothing could be produced, or
	/// when the produced object's pickup is already tracked. It can also return null after spawning
	/// an object that has no PickupItem_Networked.
	/// </summary>
	public virtual PickupItem_Networked SpawnItem(Vector3 position, Vector3 eulerRotation, SpawnableFloatingObject spawnableObject, uint spawnObjectIndex, uint spawnBehaviourIndex, int poolDuplicateIndex)
	{
		GameObject gameObject = null;
		AsyncedLandmark def = null;
		switch (spawnableObject.typeToSpawn)
		{
			case ObjectSpawnType.Pool:
				// Pool objects are picked by pool name plus duplicate index. For landmark types,
				// poolDuplicateIndex carries the landmark's unique index instead.
				gameObject = this.poolManager.GetObject(spawnableObject.poolName, false, poolDuplicateIndex);
				break;
			case ObjectSpawnType.AssetBundleScene:
				def = this.assetBundleHooker.GetLandmarkFromUniqueIndex(poolDuplicateIndex);
				if (def != null)
				{
					gameObject = def.landmark.gameObject;
				}
				else
				{	Helper.LogBuild("The landmark with index " + poolDuplicateIndex + " was not found in dictionary" + spawnableObject.assetBundleKey);
				}
				break;
			case ObjectSpawnType.Addressable:
				gameObject = this.sceneLoader.SpawnLandmarkFromUniqueIndex(poolDuplicateIndex);
				break;
			default:
				// Only this branch uses the position argument at creation time. Every branch is
				// positioned again further down.
				gameObject = UnityEngine.Object.Instantiate<GameObject>(spawnableObject.prefab, position, Quaternion.identity);
				break;
		}
		if (gameObject != null)
		{
			PickupItem_Networked component = gameObject.GetComponent<PickupItem_Networked>();
            // Pooled objects and landmarks can hand back an instance that is already in use, so a
            // tracked instance is refused rather than registered twice.
            if (component != null && this.spawnedObjects != null && this.spawnedObjects.Contains(component))
            {
				return null;
            }
			gameObject.SetActiveSafe(true);
			if (component != null)
			{
				component.spawnType = spawnableObject.typeToSpawn;
				component.spawner = this;
				component.uniqueSpawnableIndex = spawnableObject.uniqueIndex;
				component.poolDuplicateIndex = poolDuplicateIndex;
				if (spawnableObject.typeToSpawn == ObjectSpawnType.AssetBundleScene)
				{
					component.originalScene = def.scene;
					// Asset-bundle landmarks record the landmark's own unique index, not the
					// argument, so that saved and sent data point at the same landmark.
					component.poolDuplicateIndex = (int)def.landmark.uniqueLandmarkIndex;
				}
				// Clients always take the host's indices. The host assigns them only when
				// setIndexOnSpawn is set; otherwise it keeps what the object already carries.
				if (!Raft_Network.IsHost || this.setIndexOnSpawn)
				{
					component.ObjectIndex = spawnObjectIndex;
				}
			}
			if (!Raft_Network.IsHost || this.setIndexOnSpawn)
			{
				if (component != null && component.networkBehaviour != null)
				{
					component.networkBehaviour.ObjectIndex = spawnObjectIndex;
					component.networkBehaviour.BehaviourIndex = spawnBehaviourIndex;
					NetworkUpdateManager.AddBehaviour(component.networkBehaviour);
				}
			}
			// Parenting under the shared floating parent lets OnWorldShift and PrewarmStart move
			// all floating items together. Position is set after parenting, so it stays in world
			// space.
			gameObject.transform.parent = this.objectSpawnerManager.floatingObjectParent;
			gameObject.transform.position = position;
			gameObject.transform.eulerAngles = eulerRotation;
			gameObject.SetActive(true);
			if (component != null)
			{
				this.spawnedObjects.Add(component);
				NetworkIDManager.AddNetworkID(component);
			}
			if (this.OnSpawn != null)
			{
				this.OnSpawn(gameObject);
			}
			if (spawnableObject.recieveOnSpawnMessage)
			{
				gameObject.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
			}
			return component;
		}
		return null;
	}

	/// <summary>
	/// Only the host spawns. A non-negative uniqueSpawnableIndex selects that exact spawnable. With
	/// -1, a weighted random entry is picked, which can be null when the single-entry chance roll
	/// fails; that is logged and returns null.
	/// </summary>
	public PickupItem_Networked SpawnItemNetwork(Vector3 spawnPosition, int uniqueSpawnableIndex = -1, int p_poolDuplicateIndex = -1)
	{
		if ((bool)this.objectSpawnerManager == false)
		{
			this.objectSpawnerManager =  ComponentManager<ObjectSpawnerManager>.Value;
		}
		if ((bool)this.network == false)
		{
			this.network = ComponentManager<Raft_Network>.Value;
		}
		if ((bool)this.poolManager == false)
		{
			this.poolManager = ComponentManager<PoolManager>.Value;
		}
		if (!Raft_Network.IsHost)
		{
			return null;
		}
		SpawnableFloatingObject spawnableFloatingObject = (uniqueSpawnableIndex >= 0) ? this.GetSpawnableFromIndex((uint)uniqueSpawnableIndex) : this.GetObjectToSpawn(true);
		if (spawnableFloatingObject == null)
		{
			Debug.LogError("NULL, Can't find a spawnable object with index of " + uniqueSpawnableIndex, base.gameObject);
			return null;
		}
		return this.SpawnItemNetwork(spawnPosition, spawnableFloatingObject, p_poolDuplicateIndex);
	}

	public PickupItem_Networked SpawnItemNetwork(Vector3 spawnPosition, SpawnableFloatingObject spawnableObject, int p_poolDuplicateIndex = -1)
	{
		if (spawnableObject == null)
		{
			Debug.LogError("SpawnItemNetwork, Can't spawn because spawnableObject is null");
			return null;
		}
		// Each axis is drawn independently. With the default limits this gives a tilt of up to ±10
		// degrees on x and z and any yaw from 0 to 360.
		Vector3 euler = new Vector3(UnityEngine.Random.Range(spawnableObject.minRotation.x, spawnableObject.maxRotation.x), UnityEngine.Random.Range(spawnableObject.minRotation.y, spawnableObject.maxRotation.y), UnityEngine.Random.Range(spawnableObject.minRotation.z, spawnableObject.maxRotation.z));
		uint spawnObjectIndex = this.setIndexOnSpawn ? SaveAndLoad.GetUniqueObjectIndex() : 0U;
		uint spawnBehaviourIndex = (spawnableObject.hasNetworkBehaviour && this.setIndexOnSpawn) ? NetworkUpdateManager.GetUniqueBehaviourIndex() : 0U;
		int num = p_poolDuplicateIndex;
        if (p_poolDuplicateIndex == -1)
        {
			// The integer form of Random.Range excludes the maximum, so a poolDuplicateCount of 3
			// yields 0, 1 or 2. A count of 0 or 1 always uses 0.
			num = (spawnableObject.poolDuplicateCount > 1) ? UnityEngine.Random.Range(0, spawnableObject.poolDuplicateCount) : 0;
        }

        // For asset-bundle landmarks, the index to send is the landmark's unique index. It is
        // taken from a random landmark for the key, or from the landmark that the given index
        // resolves to. An unresolved landmark aborts the whole spawn.
        if (spawnableObject.typeToSpawn == ObjectSpawnType.AssetBundleScene)
		{	AsyncedLandmark def = null;
			if (p_poolDuplicateIndex == -1)
			{
				def = this.assetBundleHooker.GetRandomLandmarkFromAssetBundleKey(spawnableObject.assetBundleKey);
			}
			else
			{
				num = p_poolDuplicateIndex;
				def = this.assetBundleHooker.GetLandmarkFromUniqueIndex(num);
			}
			if (def == null)
			{
				UnityEngine.Debug.Log("Asynced Landmark is null :(");
				return null;
			}
			if (p_poolDuplicateIndex == -1)
			{
				num = (int)def.landmark.uniqueLandmarkIndex;
			}
            else
            {
				num = p_poolDuplicateIndex;
			}
		}
		PickupItem_Networked pickupItem_Networked = this.SpawnItem(spawnPosition, euler, spawnableObject, spawnObjectIndex, spawnBehaviourIndex, num);
		// With indices off, there is nothing to send unless the spawn succeeded, because the
		// indices are read back from the spawned object.
		if (!this.setIndexOnSpawn)
		{
			if (pickupItem_Networked == null)
			{
				return null;
			}
			spawnObjectIndex = pickupItem_Networked.ObjectIndex;
			if (spawnableObject.hasNetworkBehaviour)
			{
				spawnBehaviourIndex = pickupItem_Networked.networkBehaviour.BehaviourIndex;
			}
		}
		// The message goes out even if the local SpawnItem returned null while indices are on. It
		// goes reliably to all other peers.
		this.network.RPC(new Message_ObjectSpawner_SpawnItem(Messages.ObjectSpawner_SpawnItem, this.objectSpawnerManager, spawnPosition, euler, this.UniqueIndex, spawnObjectIndex, spawnBehaviourIndex, spawnableObject.uniqueIndex, num), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		return pickupItem_Networked;
	}

	public void ClearItems(bool clearUsingNetwork)
	{
		// Caps the loop at 1000 removals. The loop relies on each removal taking the item out of
		// spawnedObjects, so this cap guarantees it ends even if that does not happen.
		int num = 1000;
		while (this.spawnedObjects.Count > 0)
		{
			PickupItem_Networked item = this.spawnedObjects[0];
			if (clearUsingNetwork)
			{
				PickupObjectManager.RemovePickupItemNetwork(item);
			}
			else
			{
				PickupObjectManager.RemovePickupItem(item);
			}
			num--;
			if (num <= 0)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Ignores items this spawner does not track. The flag chooses between networked removal and
	/// local-only removal.
	/// </summary>
	public void RemoveItem(PickupItem_Networked itemToRemove, bool removeUsingNetwork)
	{
		if (this.spawnedObjects != null && this.spawnedObjects != null && this.spawnedObjects.Contains(itemToRemove))
		{
			if (removeUsingNetwork)
			{
				PickupObjectManager.RemovePickupItemNetwork(itemToRemove);
				return;
			}
			PickupObjectManager.RemovePickupItem(itemToRemove);
		}
	}
	// Returns -1 if couldnt find any pool duplicate index
	public int GetRandomPoolDuplicateIndexFromSpawnable(SpawnableFloatingObject spawnableObject)
	{
		// For pools, this returns a random duplicate in 0 to count-1 of the named pool. For
		// asset-bundle spawnables it returns a random landmark's unique index for the key.
		if (spawnableObject.typeToSpawn == ObjectSpawnType.Pool && !string.IsNullOrEmpty(spawnableObject.poolName))
		{
			if (this.poolManager == null)
			{
				this.poolManager = FindObjectOfType<PoolManager>();
			}
			if (this.poolManager != null)
			{
				return UnityEngine.Random.Range(0, this.poolManager.GetDuplicatePoolCount(spawnableObject.poolName));
			}
			return -1;
		}
		else if (spawnableObject.typeToSpawn == ObjectSpawnType.AssetBundleScene && !string.IsNullOrEmpty(spawnableObject.assetBundleKey))
		{
			AsyncedLandmark landmarkFromAssetBundleKey = this.assetBundleHooker.GetRandomLandmarkFromAssetBundleKey(spawnableObject.assetBundleKey);
			if (landmarkFromAssetBundleKey != null)
			{
				return (int)landmarkFromAssetBundleKey.landmark.uniqueLandmarkIndex;
			}
			return -1;
		}
        else
        {
			return -1;
        }
	}

	/// <summary>
	/// A single entry is kept only if a roll from 0 to 100 falls below its spawnChance, so it acts
	/// as a percentage. Otherwise null is returned, and SpawnItemNetwork treats that as "spawn
	/// nothing". Pass false to always get that entry.
	/// </summary>
	public SpawnableFloatingObject GetObjectToSpawn(bool randomizeIfSpawnCountOne = true)
	{
		if (this.spawnableObjects != null && this.spawnableObjects.Count == 1)
		{
			if (!randomizeIfSpawnCountOne)
			{
				return this.spawnableObjects[0];
			}
			if (UnityEngine.Random.Range(0f, 100f) < this.spawnableObjects[0].spawnChance)
			{
				return this.spawnableObjects[0];
			}
			return null;
		}
		else
		{
			// With several entries, spawnChance acts as a relative weight. For chances 50, 30 and
			// 20 the total is 100. A roll of 65 passes the first running sum of 50 and stops at
			// 80, so the second entry is picked.
			float num = 0f;
			using (List<SpawnableFloatingObject>.Enumerator enumerator = this.spawnableObjects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SpawnableFloatingObject spawnableFloatingObject = enumerator.Current;
					num += spawnableFloatingObject.spawnChance;
				}
			}
			float num2 = UnityEngine.Random.Range(0f, num);
			float num3 = 0f;
			using (List<SpawnableFloatingObject>.Enumerator enumerator = this.spawnableObjects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SpawnableFloatingObject spawnableFloatingObject = enumerator.Current;
					num3 += spawnableFloatingObject.spawnChance;
					if (num2 < num3)
					{
						return spawnableFloatingObject;
					}
				}
			}
			// Reached only when the list is empty or all weights sum to zero, or in the rare case
			// where the roll equals the total.
			return null;
		}
	}
}
