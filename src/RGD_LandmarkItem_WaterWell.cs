/*
 * Saves a water well's fill amount and feeds it back into the well's fill counter when the
 * landmark item is restored. The constructor reads the counter through a Landmark_WaterWell, while
 * restore reaches it through the item's waterWell field after casting to LandmarkItemWaterWell.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_WaterWell : RGD_LandmarkItem
{
    [SerializeField]
    float fillAmount;

    public RGD_LandmarkItem_WaterWell(LandmarkItem landmarkItem, Landmark_WaterWell waterWell) : base(landmarkItem)
    {
        // GetCurrentAmount is the read side of the value that restore passes to IncrementLocal.
        fillAmount = waterWell.fillCounter.GetCurrentAmount();
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        // Items of any other type get only the base restore.
        LandmarkItemWaterWell waterWell = landmarkItem as LandmarkItemWaterWell;
        if (waterWell != null)
        {
            // The saved amount is passed to IncrementLocal rather than assigned.
            waterWell.waterWell.fillCounter.IncrementLocal(fillAmount);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("FillAmount", fillAmount);
    }

    public RGD_LandmarkItem_WaterWell(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "FillAmount":
                    // A direct unboxing cast, so the stored value has to be a float.
                    fillAmount = (float)entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        fillAmount = 0f;
    }
}
