/*
 * Saves the state of the snowmobile a shed has spawned, as an RGD_Snowmobile under the
 * "Snowmobile" key. When restoring, it hands that record back to the SnowmobileShed on the item's
 * object.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_LandmarkItem_SnowmobileShed : RGD_LandmarkItem
{
    public RGD_Snowmobile rgdSnowmobile;

#region Constructor & serialization
    public RGD_LandmarkItem_SnowmobileShed(LandmarkItem landmarkItem) : base(landmarkItem)
    {
        SnowmobileShed snowmobileShed = landmarkItem.GetComponent<SnowmobileShed>();
        // With no shed or no spawned snowmobile, the record is not assigned, and GetObjectData
        // then writes null.
        if (snowmobileShed != null && snowmobileShed.spawnedSnowmobile != null)
        {
            rgdSnowmobile = snowmobileShed.spawnedSnowmobile.GetRGD();
        }
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        SnowmobileShed snowmobileShed = landmarkItem.GetComponent<SnowmobileShed>();
        if (snowmobileShed != null)
        {
            // Only the shed is checked here. The record is passed even when null, so the shed's
            // Restore receives null for a save taken while no snowmobile was spawned.
            snowmobileShed.Restore(rgdSnowmobile);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Snowmobile", (object) rgdSnowmobile);
    }

    public RGD_LandmarkItem_SnowmobileShed(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "Snowmobile":
                    rgdSnowmobile = (RGD_Snowmobile) entry.Value;
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdSnowmobile = null;
    }
}
