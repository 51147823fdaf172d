/*
 * Adds the items held by an ItemCollector to the foundation block's save, as an array of
 * RGD_FloatingItem records. On restore, each record is matched to its spawner by UniqueIndex in
 * the ObjectSpawnerManager, and its spawnable is resolved by index. The item is then spawned with
 * freshly drawn object and behaviour indices and handed to the collector through CollectItem. A
 * record whose spawner, spawnable or spawned item cannot be obtained is skipped without logging.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_ItemCollector : RGD_Block_Foundation
{
    public RGD_FloatingItem[] rgdcollectedItems;

    public RGD_ItemCollector(RGDType type, Block_Foundation block, ItemCollector itemCollector) : base(type, block)
    {
        // With a null collector, the method logs and returns, leaving rgdcollectedItems at null
        // while the base block data is still captured.
        if(itemCollector == null)
        {
            Debug.Log("Item collector is null in rgd itemcollector");
            return;
        }

        if(itemCollector.collectedItems == null || itemCollector.collectedItems.Count == 0)
        {
            // A missing or empty list is stored as null rather than an empty array, and
            // RestoreItemCollector's null check then restores nothing.
            rgdcollectedItems = null;
            return;
        }

        List<RGD_FloatingItem> floatingItems = new List<RGD_FloatingItem>();
        for (int i = 0; i < itemCollector.collectedItems.Count; i++)
        {
            PickupItem_Networked item = itemCollector.collectedItems[i];
            // Null entries are skipped, so the saved array can be shorter than collectedItems.
            if (item == null)
                continue;

            floatingItems.Add(new RGD_FloatingItem(item));
        }
        rgdcollectedItems = floatingItems.ToArray();
    }

    public void RestoreItemCollector(ItemCollector itemCollector)
    {
        if (rgdcollectedItems != null)
        {
            ObjectSpawnerManager osm = ComponentManager<ObjectSpawnerManager>.Value;
            foreach (RGD_FloatingItem rgdItem in rgdcollectedItems)
            {
                // List.Find scans the spawners linearly and returns null when no UniqueIndex
                // matches, which skips this item.
                ObjectSpawner spawner = osm.spawners.Find(s => s.UniqueIndex == rgdItem.spawnerIndex);
                if (spawner == null)
                    continue;
                    
                SpawnableFloatingObject spawnable = spawner.GetSpawnableFromIndex(rgdItem.uniqueSpawnableIndex);
                if (spawnable == null)
                    continue;

                // The object index and behaviour index are newly drawn here, not taken from the
                // record; only position, rotation, spawnable and pool duplicate index come from
                // the save.
                PickupItem_Networked pickupItem_Networked = spawner.SpawnItem(
                    rgdItem.Position.Value, 
                    rgdItem.Rotation.Value, 
                    spawnable,
                    SaveAndLoad.GetUniqueObjectIndex(),
                    NetworkUpdateManager.GetUniqueBehaviourIndex(),
                    rgdItem.poolDuplicateIndex);

                if (pickupItem_Networked == null)
                    continue;
                itemCollector.CollectItem(pickupItem_Networked, false);
            }
        }
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("CollectedFloatingItems", rgdcollectedItems);
    }

    public RGD_ItemCollector(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            if (name == "CollectedFloatingItems")
            {
                // Only this key is read here; the block fields are read by the base constructor.
                rgdcollectedItems = (RGD_FloatingItem[])current.Value;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdcollectedItems = null;
    }
}
