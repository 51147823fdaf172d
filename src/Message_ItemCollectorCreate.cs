/*
 * Packs save records for every collector that is not player-controlled and sits under a
 * Block_Foundation_ItemNet, and later applies each record to the collector whose ObjectIndex
 * matches the record's BlockObjectIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Message_ItemCollectorCreate : Message_NetworkBehaviour
{
    /// <summary>
    /// Null and player-controlled collectors are skipped, and so are collectors with no foundation
    /// parent, which are only logged. The array is rebuilt after each accepted collector, so it
    /// stays unassigned if none qualifies.
    /// </summary>
    public Message_ItemCollectorCreate(Messages type, MonoBehaviour_Network behaviour, ItemCollector[] itemCollectors) : base(type, behaviour)
    {
        List<RGD_ItemCollector> list = new List<RGD_ItemCollector>();
        for (int i = 0; i < itemCollectors.Length; i++)
        {
            ItemCollector itemCollector = itemCollectors[i];
            bool flag = itemCollector == null || itemCollector.playerControlled;
            if (!flag)
            {
                Block_Foundation_ItemNet componentInParent = itemCollector.GetComponentInParent<Block_Foundation_ItemNet>();
                bool flag2 = componentInParent != null;
                if (flag2)
                {
                    list.Add(new RGD_ItemCollector(RGDType.Block_ItemCollector, componentInParent, itemCollector));
                }
                else
                {
                    Debug.Log("block on itemcollector parent is null");
                }
                this.rgd_itemCollectors = list.ToArray();
            }
        }
    }

    /// <summary>
    /// Records without a matching collector in the given array are ignored.
    /// </summary>
    public void RestoreItemCollectors(ItemCollector[] itemCollectors)
    {
        bool flag = this.rgd_itemCollectors.ContainsItems();
        if (flag)
        {
            foreach (RGD_ItemCollector rgd_ItemCollector in this.rgd_itemCollectors)
            {
                bool flag2 = rgd_ItemCollector == null;
                if (!flag2)
                {
                    ItemCollector itemCollectorFromObjectIndex = this.GetItemCollectorFromObjectIndex(itemCollectors, rgd_ItemCollector.BlockObjectIndex);
                    bool flag3 = itemCollectorFromObjectIndex != null;
                    if (flag3)
                    {
                        rgd_ItemCollector.RestoreItemCollector(itemCollectorFromObjectIndex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first collector with that ObjectIndex, or null if none has
    /// it.
    /// </summary>
    private ItemCollector GetItemCollectorFromObjectIndex(ItemCollector[] itemCollectors, uint objectIndex)
    {
        for (int i = 0; i < itemCollectors.Length; i++)
        {
            bool flag = itemCollectors[i].ObjectIndex == objectIndex;
            if (flag)
            {
                return itemCollectors[i];
            }
        }
        return null;
    }

    public RGD_ItemCollector[] rgd_itemCollectors;
}
