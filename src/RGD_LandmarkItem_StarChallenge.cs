/*
 * Keeps two indices for a star challenge, saved under "XIndex" and "YIndex". Restoring applies the
 * base landmark state and then hands this record to the StarChallenge component on the same object
 * through RestoreRGDSave. If that component is missing, an error is logged instead.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_StarChallenge : RGD_LandmarkItem
{
    public int xIndex;
    public int yIndex;
    
    #region Constructor & serialization
    public RGD_LandmarkItem_StarChallenge(LandmarkItem landmarkItem) : base(landmarkItem)
    {
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        StarChallenge component = landmarkItem.GetComponent<StarChallenge>();
        if (component != null)
        {
            // Applying xIndex and yIndex is left to the component; this class does not touch the
            // live challenge.
            component.RestoreRGDSave(this);
        }
        else
        {
            Debug.LogError("Can't restore RGD_LandmarkItem_StarChallenge, could not find script next to landmarkitem");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("XIndex", xIndex);
        info.AddValue("YIndex", yIndex);
    }

    public RGD_LandmarkItem_StarChallenge(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "XIndex":
                    xIndex = Helper.ObjToValue<int>(entry.Value);
                    break;

                case "YIndex":
                    yIndex = Helper.ObjToValue<int>(entry.Value);
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // These defaults are 0, not -1 as in some sibling records, so a defaulted record points at
        // index 0 on both axes.
        xIndex = 0;
        yIndex = 0;
    }
}
