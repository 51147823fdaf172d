/*
 * Saves how full a water-logged hatch is as a normalized fill value and replays that state on
 * restore, on top of the quest event state kept by the base class. Restore opens the hatch for any
 * fill above zero, sets the fill value, and stops its effects once the fill has reached 1. The
 * value travels under the name "NormalizedFill".
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_WaterLoggedHatch : RGD_LandmarkItem_QuestEvent
{
    [SerializeField]
    float normalizedFill;

    public RGD_LandmarkItem_WaterLoggedHatch(LandmarkItem landmarkItem, LandmarkItem_WaterLoggedHatch waterHatch) : base(landmarkItem)
    {
        // waterHatch is dereferenced here, so a null hatch fails construction.
        normalizedFill = waterHatch.fillComponent.CurrentNormalizedValue;
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        // Items that are not a LandmarkItem_WaterLoggedHatch get only the base restore.
        LandmarkItem_WaterLoggedHatch hatch = landmarkItem as LandmarkItem_WaterLoggedHatch;
        if (hatch != null)
        {
            // The steps run in this order: open, set fill, then stop effects. A fill of 0.4 opens
            // and sets 0.4; a fill of 1.0 also hard-stops; a fill of 0 only sets the value.
            if (normalizedFill > 0.0f)
            {
                // hatch is opened
                hatch.HatchInteract();
            }

            hatch.fillComponent.SetNormalizedValue(normalizedFill, true);

            if (normalizedFill >= 1.0f)
            {
                // hatch is full
                hatch.HardStopEffectsViaRestore();
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("NormalizedFill", normalizedFill);
    }

    public RGD_LandmarkItem_WaterLoggedHatch(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "NormalizedFill":
                    // A direct unboxing cast, so the stored value has to be a float.
                    normalizedFill = (float)entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        normalizedFill = 0f;
    }
}
