/*
 * Saves a target local X and Z position for a landmark item as two integers in hundredths, and
 * restores it after the base landmark item restore. The constructor stores the floats through the
 * properties. GetObjectData and the serialization constructor move the raw integers under fixed
 * names. RestoreLandmarkItem passes this record to the TangaroaCockpitLaunch component on the same
 * object.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_TangaroaCockpitLaunch : RGD_LandmarkItem
{
    [SerializeField]
    private int x;
    [SerializeField]
    private int z;

    /// <summary>
    /// The setter multiplies by 100 and truncates toward zero, so 1.237 is stored as 123 and read
    /// back as 1.23, and -0.005 is stored as 0.
    /// </summary>
    public float TargetLocalX
    {
        get => x / 100f;
        set => x = (int)(value * 100f);
    }
    public float TargetLocalZ
    {
        get => z / 100f;
        set => z = (int)(value * 100f);
    }

    public RGD_LandmarkItem_TangaroaCockpitLaunch(LandmarkItem landmarkItem, float targetLocalPositionX, float targetLocalPositionZ) : base(landmarkItem)
    {
        TargetLocalX = targetLocalPositionX;
        TargetLocalZ = targetLocalPositionZ;
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        TangaroaCockpitLaunch launchScript = landmarkItem.GetComponent<TangaroaCockpitLaunch>();

        if (launchScript != null)
        {
            // The component reads the target position back from this record.
            launchScript.RestoreRGDSave(this);
        }
        else
        {
            // A missing component is only logged, so the restore call returns normally.
            Debug.LogError("Can't restore RGD_LandmarkItem_TangaroaCockpitLaunch, could not find script next to landmarkitem");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // The scaled integers are written, not the float properties, so the saved values keep the
        // hundredths scale.
        info.AddValue("TargetLocalX", x);
        info.AddValue("TargetLocalZ", z);
    }

    public RGD_LandmarkItem_TangaroaCockpitLaunch(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "TargetLocalX":
                    // Entries with other names fall through the switch and are ignored.
                    x = Helper.ObjToValue<int>(entry.Value);
                    break;
                case "TargetLocalZ":
                    z = Helper.ObjToValue<int>(entry.Value);
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        x = z = 0;
    }
}
