/*
 * Records whether a character unlock landmark item has been unlocked, writes that flag under the
 * "unlocked" key and reads it back. On restore, after the base landmark state is applied, it hands
 * itself to the live LandmarkItem_CharacterUnlock through that item's Restore method.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_CharacterUnlock : RGD_LandmarkItem
{
    public bool unlocked;
	
    #region Constructor & serialization
    public RGD_LandmarkItem_CharacterUnlock(LandmarkItem_CharacterUnlock landmarkItem, CharacterUnlock characterUnlock) : base(landmarkItem)
    {
        unlocked = characterUnlock.Unlocked;
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        // Items of any other type get only the base restore, and no error is logged for them.
        if (landmarkItem is LandmarkItem_CharacterUnlock)
        {
            (landmarkItem as LandmarkItem_CharacterUnlock).Restore(this);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("unlocked", unlocked);
    }

    public RGD_LandmarkItem_CharacterUnlock(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "unlocked":
                    // The key must match the one written in GetObjectData; otherwise the flag
                    // keeps whatever value it already had.
                    unlocked = Helper.ObjToValue<bool>(entry.Value);
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        unlocked = false;
    }
}
