/*
 * Saves the items a container has spawned and re-creates them on load. Saving asks each live
 * CarryNetworked for its save data. Restoring spawns a fresh object for each saved entry through
 * the container and then applies that entry's data to it. The whole array travels under the single
 * key "I".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_LandmarkItem_Container : RGD_LandmarkItem
{
    [SerializeField]
    private RGD_CarryNetwork[] i;
    
    /// <summary>
    /// Public access to the saved item array. GetObjectData, the serialization constructor and the
    /// restore loop all go through this property.
    /// </summary>
    public RGD_CarryNetwork[] RGDSpawnedItems
    {
        get
        {
            return i;
        }

        set
        {
            i = value;
        }
    }
    
    public RGD_LandmarkItem_Container(LandmarkItem landmarkItem, Container container) : base(landmarkItem)
    {
        if (container != null)
        {
            List<RGD_CarryNetwork> itemsToSave = new List<RGD_CarryNetwork>();
            foreach (CarryNetworked carryNetworked in container.spawnedItems)
            {
                // Null slots are skipped, so a list of 5 with 2 null entries saves an array of 3.
                if (carryNetworked == null)
                {
                    continue;
                }
                itemsToSave.Add(carryNetworked.GetSaveData());
            }
            RGDSpawnedItems = itemsToSave.ToArray();
        }
        else
        {
            // With no Container, the array is not assigned. RestoreLandmarkItem later skips
            // spawning because the array is null.
            Debug.LogError("Can't save RGD_LandmarkItem_Container, Container script was null " + landmarkItem.name);
        }
    }
    
    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        Container containerScript = landmarkItem.GetComponent<Container>();
        if (containerScript != null && RGDSpawnedItems != null)
        {
            foreach (RGD_CarryNetwork rgdCarryNetwork in RGDSpawnedItems)
            {
                if (rgdCarryNetwork != null)
                {
                    // Each entry spawns a new object from its stored ItemObjectIndex before its
                    // state is applied. The number of restored objects therefore equals the number
                    // of non-null saved entries.
                    CarryNetworked carryNetworked = containerScript.SpawnObjectLocal(null, rgdCarryNetwork.ItemObjectIndex);
                    rgdCarryNetwork.RestoreCarryNetworked(carryNetworked);
                }
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("I", (object) RGDSpawnedItems);
    }

    public RGD_LandmarkItem_Container(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "I":
                    RGDSpawnedItems = (RGD_CarryNetwork[]) entry.Value;
                    break;
            }
        }
    }
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        RGDSpawnedItems = null;
    }
}
