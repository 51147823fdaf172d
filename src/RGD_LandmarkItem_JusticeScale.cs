/*
 * Holds the contents of a justice scale's weight slots as an int array saved under "WeightSlots".
 * Restoring applies the base landmark state and then passes this record to the JusticeScale
 * component on the same object, which reads the array itself. Without that component, only an
 * error is logged.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_LandmarkItem_JusticeScale : RGD_LandmarkItem
{
    /// <summary>
    /// The constructor taking a LandmarkItem does not fill this, and SetDefaults sets it to null,
    /// so the component reading the record must allow for null.
    /// </summary>
    public int[] weightSlots;
    
#region Constructor & serialization
    public RGD_LandmarkItem_JusticeScale(LandmarkItem landmarkItem) : base(landmarkItem)
    {
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        JusticeScale component = landmarkItem.GetComponent<JusticeScale>();
        if (component != null)
        {
            component.RestoreRGDSave(this);
        }
        else
        {
            Debug.LogError("Can't restore RGD_LandmarkItem_JusticeScale, could not find script next to landmarkitem");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("WeightSlots", (object) weightSlots);
    }

    public RGD_LandmarkItem_JusticeScale(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "WeightSlots":
                    weightSlots = (int[]) entry.Value;
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        weightSlots = null;
    }
}
