/*
 * Snapshots a keypad's state into an RGD_Keypad on save and writes it under "RGDKeypad". On
 * restore, after the base landmark state is restored, the data object applies itself:
 * RGD_Keypad.RestoreKeypad receives the live Keypad found on the item's own object.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_Keypad : RGD_LandmarkItem
{
    public RGD_Keypad rgdKeypad;
	
    #region Constructor & serialization
    public RGD_LandmarkItem_Keypad(LandmarkItem landmarkItem) : base(landmarkItem)
    {
        Keypad keypadScript = landmarkItem.GetComponent<Keypad>();
        if (keypadScript != null)
        {
            rgdKeypad = new RGD_Keypad(keypadScript);
        }
        else
        {
            // Without a Keypad, the record stays null. GetObjectData writes it as it is, and
            // RestoreLandmarkItem then skips the keypad step.
            Debug.LogError("Can't save keypad, could not find Keypad script next to landmarkitem " + landmarkItem.name);
        }
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        Keypad keypadScript = landmarkItem.GetComponent<Keypad>();
        if (keypadScript != null && rgdKeypad != null)
        {
            rgdKeypad.RestoreKeypad(keypadScript);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RGDKeypad", (object) rgdKeypad);
    }

    public RGD_LandmarkItem_Keypad(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "RGDKeypad":
                    // Throws if the stored value is not an RGD_Keypad; a stored null casts to
                    // null.
                    rgdKeypad = (RGD_Keypad) entry.Value;
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdKeypad = null;
    }
}
