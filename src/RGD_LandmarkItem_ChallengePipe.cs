/*
 * Saves and restores the rotation state of a challenge pipe landmark item as part of the landmark
 * save data. The constructor copies save data from the pipe's rotation component, GetObjectData
 * writes it under the "RotationComponent" key, and the serialization constructor reads it back by
 * that key. RestoreLandmarkItem restores the base landmark state first and then applies the
 * rotation to the live item.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_ChallengePipe : RGD_LandmarkItem
{
    [SerializeField]
    private RGD_RotationComponent rgd_rotationComponent;
	
    #region Constructor & serialization
    /// <summary>
    /// Only the rotation component is captured. When the item or its rotation component is null,
    /// the field is not assigned here and a later restore does nothing beyond the base step.
    /// </summary>
    public RGD_LandmarkItem_ChallengePipe(RGDType type, RGDSortingOrder sortingOrder, LandmarkItem_ChallengePipe challengePipe)
        : base(challengePipe)
    {
        if (challengePipe != null && challengePipe.challengePipe.rotationComponent != null)
        {
            rgd_rotationComponent = challengePipe.challengePipe.rotationComponent.GetSaveData();
        }
    }

    public RGD_LandmarkItem_ChallengePipe(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "RotationComponent":
                    // The key must match the one written in GetObjectData. A stored value of
                    // another type makes this cast throw, and a stored null casts to null.
                    rgd_rotationComponent = (RGD_RotationComponent) entry.Value;
                    break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RotationComponent", (object) rgd_rotationComponent);
    }
    #endregion
	
    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        RestoreChallengePipe(landmarkItem);
    }

    private void RestoreChallengePipe(LandmarkItem landmarkItem)
    {
        if (landmarkItem != null)
        {
            var challengePipeLandmarkItem = landmarkItem as LandmarkItem_ChallengePipe;
            if (challengePipeLandmarkItem != null && rgd_rotationComponent != null)
            {
                rgd_rotationComponent.RestoreRotational(challengePipeLandmarkItem.challengePipe.rotationComponent);
            }
        }
    }
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgd_rotationComponent = null;
    }
}
