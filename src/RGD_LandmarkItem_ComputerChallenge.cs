/*
 * Keeps a single completion flag for a computer challenge landmark item, saved under "Complete"
 * and read back by that key. On restore, the base landmark state is applied first. The record is
 * then passed to the ComputerChallenge component on the same object, which decides how to use it;
 * without that component, an error is logged instead.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_LandmarkItem_ComputerChallenge : RGD_LandmarkItem
{
    public bool complete;
	
    #region Constructor
    public RGD_LandmarkItem_ComputerChallenge(LandmarkItem landmarkItem) : base(landmarkItem)
    {
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        // Looked up on the item's own GameObject, not on children.
        ComputerChallenge component = landmarkItem.GetComponent<ComputerChallenge>();
        if (component != null)
        {
            component.RestoreRGDSave(this);
        }
        else
        {
            Debug.LogError("Can't restore RGD_LandmarkItem_ComputerChallenge, could not find script next to landmarkitem");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Complete", complete);
    }

    public RGD_LandmarkItem_ComputerChallenge(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "Complete":
                    complete = Helper.ObjToValue<bool>(entry.Value);
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        complete = false;
    }
}
