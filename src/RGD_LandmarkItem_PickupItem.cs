/*
 * Saves how many yield entries a pickup item still has and, on restore, trims the live yield list
 * back to that count. The PickupItem is found through the item's connectedBehaviourID. Restoring
 * also notifies its networkID through OnRestored.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_PickupItem : RGD_LandmarkItem
{
    /// <summary>
    /// A value of -1 means no count was recorded, and the restore then leaves the yield list alone.
    /// </summary>
    public int yieldCount;
	
    #region Constructor & serialization
    public RGD_LandmarkItem_PickupItem(LandmarkItem landmarkItem) : base(landmarkItem)
    {
        PickupItem puo = landmarkItem.connectedBehaviourID.GetComponent<PickupItem>();
        if (puo.yieldHandler != null)
        {
            yieldCount = puo.yieldHandler.Yield.Count;
        }
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        PickupItem puo = landmarkItem.connectedBehaviourID.GetComponent<PickupItem>();
        if (puo != null)
        {
            // The notification runs whether or not the yield count is applied.
            if (puo.networkID != null)
            {
                puo.networkID.OnRestored();
            }
            // This only removes entries from the end and never adds any. A saved 2 with 5 current
            // entries drops the last 3, while a saved 6 with 5 current entries changes nothing.
            if (yieldCount >= 0 && puo.yieldHandler != null)
            {
                while (puo.yieldHandler.Yield.Count > yieldCount)
                {
                    puo.yieldHandler.Yield.RemoveAt(puo.yieldHandler.Yield.Count - 1);
                }
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("YieldCount", yieldCount);
    }

    public RGD_LandmarkItem_PickupItem(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "YieldCount":
                    yieldCount = Helper.ObjToValue<int>(entry.Value);
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        yieldCount = -1;
    }
}
