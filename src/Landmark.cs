/*
 * Collects its child LandmarkItems and entity spawners once, then drives resets and removal.
 * OnSpawn marks the landmark spawned and resets pickups. A reset first raises OnLandmarkReset to
 * its subscribers, which are the spawners on the host. It then generates treasure points on the
 * host, sends an OnLandmarkReset message to components on this GameObject, and calls
 * OnLandmarkReset on every collected item. OnRemove clears the spawned flag, raises
 * OnLandmarkRemoved and drops the treasure points tied to this transform. Initialize is guarded by
 * a flag, and ResetPickups and GetLandmarkItemByLocalPosition call it lazily, so either can run
 * before any explicit setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Landmark : MonoBehaviour
{
    /// <summary>
    /// LandmarkEntitySpawner.AwakeCall subscribes to this only on the host; it is raised through
    /// SendOnLandmarkReset.
    /// </summary>
    public Action OnLandmarkReset;
    public Action OnLandmarkRemoved;
    public ValidTerrainPointGenerator terrainPointGenerator;
    public SO_TreasureLootSettings treasureLootSetting;

    private TreasurePointManager treasurePointManager;

    public uint uniqueLandmarkIndex;

    [HideInInspector]
    public LandmarkItem[] landmarkItems;
    [HideInInspector]
    public LandmarkEntitySpawner[] spawners;

    [SerializeField] public bool isSpawned;

    public bool containsNonResetableLandmarkItem;

    private bool initialized;


    public void Initialize()
    {
        // Repeat calls return here, so the item scan and index assignment happen at most once per
        // instance.
        if(initialized)
        {
            return; 
        }
        initialized = true; 
        treasurePointManager = ComponentManager<TreasurePointManager>.Value;


        // The list starts null and is filled by the ref helper; when no items are found, the
        // landmarkItems field stays null, and the later loops check for that.
        List<LandmarkItem> landmarkItems = null;
        transform.GetComponentsInChildrenRecursively(ref landmarkItems);
        if (landmarkItems.ContainsItems())
        {
            this.landmarkItems = landmarkItems.ToArray();
            foreach (var landmarkItem in this.landmarkItems)
            {
                if (landmarkItem != null)
                {
                    // Caches each item's root-relative position using the same helper that
                    // GetLandmarkItemByLocalPosition uses for matching.
                    landmarkItem.localLandmarkPosition = transform.GetLocalPositionComparedToRoot(landmarkItem.transform);
                }
            }
        }        

        // Passing true also collects spawners on inactive children.
        spawners = transform.GetComponentsInChildren<LandmarkEntitySpawner>(true);
        // Only the host in a new game hands out object indexes here; clients and loaded games skip
        // this step.
        if(Raft_Network.IsHost && GameManager.IsInNewGame)
        {
            AssignItemIndexes(); 
        }
    }

    public void OnSpawn()
    {
        isSpawned = true;
        ResetPickups();
    }

    public void OnRemove()
    {
        isSpawned = false; 
        OnLandmarkRemoved?.Invoke();
        if(treasurePointManager != null && transform != null)
        {
            treasurePointManager.RemoveTreasurePointsViaTransformReference(transform); 
        }
    }

    public void ResetPickups()
    {
        if (!initialized)
        {
            Initialize(); 
        }
        // Subscribers (the spawners) react first, then treasures are generated, then the items are
        // reset.
        SendOnLandmarkReset();
        if(Raft_Network.IsHost)
        {
            GenerateTreasures(); 
        }

        // SendMessage reaches only components on this GameObject, not its children, and
        // DontRequireReceiver keeps it silent when none implements the method.
        SendMessage("OnLandmarkReset", SendMessageOptions.DontRequireReceiver);        

        if (landmarkItems != null)
        {
            foreach (LandmarkItem li in landmarkItems)
            {
                li.OnLandmarkReset();                
            }
        }
    }

    public void SendOnLandmarkReset()
    {
        OnLandmarkReset?.Invoke();
    }

    public LandmarkItem GetLandmarkItemByLocalPosition(Vector3 localPosition)
    {
        if(!initialized)
        {
            Initialize(); 
        }

        if(landmarkItems != null)
        {
            // Tolerance in local units; for example, an item at (1,0,2) matches a query of
            // (1,0,2.005) because their distance is 0.005.
            float distanceThreshold = 0.01f;

            foreach (var landmarkItem in landmarkItems)
            {
                // Recomputed on every call rather than read from localLandmarkPosition, so it
                // reflects where the item is now.
                var landmarkItemLocalPosition = transform.GetLocalPositionComparedToRoot(landmarkItem.transform);

                // Check distance between localPosition and each landmarkItem's local position
                if (Vector3.Distance(localPosition, landmarkItemLocalPosition) <= distanceThreshold)
                {
                    return landmarkItem; // Return the first matching landmarkItem
                }
            }
        }        
        return null; // No matching landmarkItem found within the distance threshold
    }

    public void AssignItemIndexes()
    {
        // Items without a connected behaviour ID are skipped; each remaining item gets a fresh
        // index from SaveAndLoad.
        for (int i = 0; i < landmarkItems.Length; i++)
        {
            LandmarkItem li = landmarkItems[i];
            if (li == null || li.connectedBehaviourID == null)
            {
                continue;
            }
            li.AssignIndexAndTrack(SaveAndLoad.GetUniqueObjectIndex());
        }
    }

    private void GenerateTreasures()
    {
        if (treasureLootSetting == null)
        {
            return;
        }

        if (treasurePointManager == null)
        {
            treasurePointManager = ComponentManager<TreasurePointManager>.Value;
        }
        
        // Nothing is generated while a save is loading; otherwise the point count is a random
        // value from numberOfTreasures, each point gets a random loot entry, and a point whose
        // entry is null stays empty.
        if (!SaveAndLoad.IsGameLoading)
        {
            if (treasurePointManager != null && terrainPointGenerator != null)
            {
                var points = terrainPointGenerator.GetValidPoints(treasureLootSetting.numberOfTreasures.GetRandomValue());

                foreach (Vector3 point in points)
                {
                    TreasurePoint item = treasureLootSetting.lootTable.GetRandomItem<TreasurePoint>();
                    if (item != null)
                    {
                        treasurePointManager.AddTreasurePointNetworked(transform, point, item.uniqueTreasureIndex);
                    }
                }
            }
            else
            {
                Debug.Log("TreasurePointmanager or terrainPointGenerator data is null");
            }
        }
    }
}
