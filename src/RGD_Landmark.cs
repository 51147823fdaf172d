/*
 * Two save records for landmarks. RGD_Landmark stores a landmark's unique index, the save of each
 * LandmarkItem that produces one, and an RGD_LandmarkSpawner for each child LandmarkEntitySpawner
 * that currently has a spawned entity. RGD_LandmarkSpawner keeps the spawner index and that
 * entity's save data. On restore, saved items are matched to live LandmarkItems by local position
 * and saved spawners by spawnerIndex, so both keys must be the same between saving and loading the
 * same landmark.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_LandmarkSpawner : SerializableBehaviour
{
    /// <summary>
    /// Null when the spawner had no spawned entity at save time.
    /// </summary>
    public RGD_AI_NetworkBehaviour spawnedEntityData;
    public uint spawnerIndex;

    public RGD_LandmarkSpawner(LandmarkEntitySpawner spawner)
    {
        // This index is the only key RestoreLandmark uses to pair the record with a live spawner.
        spawnerIndex = spawner.spawnerIndex;

        if(spawner.spawnedEntityBehaviour != null)
            spawnedEntityData = spawner.spawnedEntityBehaviour.Create_SaveData();
    }
    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("SpawnerIndex", spawnerIndex);
        info.AddValue("SpawnedEntityData", spawnedEntityData);
    }

    public RGD_LandmarkSpawner(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                case "SpawnerIndex":
                    spawnerIndex = Helper.ObjToValue<UInt32>(current.Value);
                    break;
                case "SpawnedEntityData":
                    // "as" yields null instead of throwing when the stored value is not an
                    // RGD_AI_NetworkBehaviour.
                    spawnedEntityData = (current.Value as RGD_AI_NetworkBehaviour);
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        spawnerIndex = 0;
        spawnedEntityData = null;
    }
}

[System.Serializable]
public class RGD_Landmark : SerializableBehaviour
{
    public int uniqueLandmarkIndex;
    public RGD_LandmarkItem[] rgdLandmarkItems;
    public RGD_LandmarkSpawner[] rgdLandmarkSpawners;

    public RGD_Landmark(Landmark landmark)
    {
        uniqueLandmarkIndex = (int)landmark.uniqueLandmarkIndex;

        List<RGD_LandmarkItem> landmarkItems = new List<RGD_LandmarkItem>();
        foreach (LandmarkItem item in landmark.landmarkItems)
        {
            // GetSave may return null, and those items are left out, so the array can be shorter
            // than landmarkItems.
            var save = item.GetSave();
            if (save != null)
            {
                landmarkItems.Add(save);
            }
        }
        rgdLandmarkItems = landmarkItems.ToArray();

        LandmarkEntitySpawner[] childSpawners = landmark.GetComponentsInChildren<LandmarkEntitySpawner>();
        // Without child spawners, rgdLandmarkSpawners stays null, which RestoreLandmark treats as
        // "no spawners to restore".
        if(childSpawners.Length > 0)
        {
            List<RGD_LandmarkSpawner> spawners = new List<RGD_LandmarkSpawner>();
            for (int i = 0; i < childSpawners.Length; i++)
            {
                // Spawners with no spawned entity are not saved, so on restore they are left as
                // they are.
                if (childSpawners[i].spawnedEntityBehaviour != null)
                {
                    spawners.Add(new RGD_LandmarkSpawner(childSpawners[i]));
                }
            }
            rgdLandmarkSpawners = spawners.ToArray();
        }
    }

    public virtual void RestoreLandmark(Landmark landmark, bool isHost)
    {
        if (landmark == null)
        {
            Debug.LogError("NULL, Tried to restore a landmark which was NULL");
            return;
        }

        if (rgdLandmarkItems != null)
        {
            for (int i = 0; i < rgdLandmarkItems.Length; i++)
            {
                RGD_LandmarkItem item = rgdLandmarkItems[i];
                
                if(item == null)
                {
                    Debug.LogError($"NULL, RGDLandmarkItem is null when searching on landmark {landmark.uniqueLandmarkIndex}");
                    continue;
                }

                // An item is found by its stored local position; a saved item with no live item at
                // that position is skipped without a log entry.
                LandmarkItem realItem = landmark.GetLandmarkItemByLocalPosition(item.LocalPosition);
                if (realItem == null)
                {
                    continue;
                }

                item.RestoreLandmarkItem(realItem);
            }
        }

        if(rgdLandmarkSpawners != null)
        {
            // Child spawners are fetched again from the live landmark and searched once per saved
            // record, which costs saved × live comparisons.
            LandmarkEntitySpawner[] spawners = landmark.GetComponentsInChildren<LandmarkEntitySpawner>();
            if (spawners != null)
            {
                for (int i = 0; i < rgdLandmarkSpawners.Length; i++)
                {
                    RGD_LandmarkSpawner rgdslandmarkSpawner = rgdLandmarkSpawners[i];
                    if (rgdslandmarkSpawner == null)
                        continue;
                    
                    for(int y = 0; y < spawners.Length; y++)
                    {
                        LandmarkEntitySpawner realSpawner = spawners[y];
                        if(realSpawner == null)
                            continue;

                        // The first live spawner with the same index receives the data, and the
                        // break stops a second spawner with that index from being restored too.
                        if (realSpawner.spawnerIndex == rgdslandmarkSpawner.spawnerIndex)
                        {
                            realSpawner.Restore(rgdslandmarkSpawner);
                            break;
                        }
                    }
                }
            }
        }
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("UniqueLandmarkIndex", uniqueLandmarkIndex);
        info.AddValue("LandmarkItems", rgdLandmarkItems);
        info.AddValue("RGDLandmarkSpawners", rgdLandmarkSpawners);
    }

    public RGD_Landmark(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                case "UniqueLandmarkIndex":
                    uniqueLandmarkIndex = (int)current.Value;
                    break;
                case "LandmarkItems":
                    rgdLandmarkItems = (RGD_LandmarkItem[])current.Value;
                    break;
                case "RGDLandmarkSpawners":
                    rgdLandmarkSpawners = (RGD_LandmarkSpawner[])current.Value;
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // -1 is the fallback for a record that stored no landmark index.
        uniqueLandmarkIndex = -1;
        rgdLandmarkItems = null;
        rgdLandmarkSpawners = null;
    }
}
