/*
 * Captures an elevator's state into an RGD_Elevator when the landmark item is saved, and gives it
 * back to the Elevator component on restore. The record is stored under the "RGDElevator" key.
 * Both saving and restoring find the Elevator on the item's own object.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_Elevator : RGD_LandmarkItem
{
    public RGD_Elevator rgdElevator;
	
    #region Constructor & serialization
    public RGD_LandmarkItem_Elevator(LandmarkItem landmarkItem) : base(landmarkItem)
    {
        Elevator elevatorScript = landmarkItem.GetComponent<Elevator>();
        if (elevatorScript != null)
        {
            rgdElevator = new RGD_Elevator(elevatorScript);
        }
        else
        {
            // The record stays null, so GetObjectData stores null and a later restore skips the
            // elevator step.
            Debug.LogError("Can't save elevator, could not find Elevator script next to landmarkitem " + landmarkItem.name);
        }
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        Elevator elevatorScript = landmarkItem.GetComponent<Elevator>();
        // A null record, such as one from a save taken without an Elevator, leaves the elevator as
        // the base restore left it.
        if (elevatorScript != null && rgdElevator != null)
        {
            elevatorScript.RestoreRGD(rgdElevator);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RGDElevator", (object) rgdElevator);
    }

    public RGD_LandmarkItem_Elevator(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "RGDElevator":
                    rgdElevator = (RGD_Elevator) entry.Value;
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdElevator = null;
    }
}
