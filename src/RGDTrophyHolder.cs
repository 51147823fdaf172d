/*
 * Save record for a trophy board. On top of the block data taken from the board's parent Block, it
 * stores the held item's unique index, with -1 meaning the board is empty, and it can place that
 * item back on a board.
 */
using Steamworks;
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGDTrophyHolder : RGD_Block
{
    #region Variables
    public int itemIndex;
    #endregion

    public RGDTrophyHolder(RGDType p_type, TrophyHolder p_trophyHolder) : base(p_type, p_trophyHolder.GetComponentInParent<Block>())
    {
        // An empty board stores -1, the same value SetDefaults gives.
        Item_Base currentItem = p_trophyHolder.GetCurrentItem();
        if (currentItem != null)
        {
            this.itemIndex = currentItem.UniqueIndex;
        }
        else
        {
            this.itemIndex = -1;
        }
    }

    public void RestoreTrophyHolder(TrophyHolder p_holder)
    {
        if (p_holder != null)
        {
            // The trophy is placed only if the index resolves to an item; placing with a null
            // player skips the inventory change, the animation and the sound.
            Item_Base obj = ItemManager.GetItemByIndex(this.itemIndex);
            if (obj != null)
            {
                p_holder.PlaceTrophy(null, obj);
            }
        }
    }

    #region Serializing
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Item", this.itemIndex);
    }

    public RGDTrophyHolder(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry current = enumerator.Current;
            string name = current.Name;
            // Only the "Item" entry is read by this loop; any other name is passed over.
            if (name == "Item")
            {
                this.itemIndex = (int)current.Value;
            }
        }
    }
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        this.itemIndex = -1;
    }
    #endregion
}
