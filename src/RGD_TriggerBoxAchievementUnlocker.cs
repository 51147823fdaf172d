/*
 * Adds a 64-bit set of trigger-hit flags to the landmark item data. On restore it applies the base
 * data first and then hands itself to the live unlocker's Restore method. The flags are serialized
 * as "TriggersHitFlags".
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 649
[Serializable]
public class RGD_TriggerBoxAchievementUnlocker : RGD_LandmarkItem
{
    public ulong triggersHitFlags;

    public RGD_TriggerBoxAchievementUnlocker (TriggerBoxAchievementUnlocker landmarkItem) : base (landmarkItem)
    {
        // The flags are copied as one ulong, with no per-bit handling here.
        triggersHitFlags = landmarkItem.triggersHitFlags;
    }

    public override void RestoreLandmarkItem (LandmarkItem landmarkItem)
    {
        // Base data is always restored first. The unlocker-specific Restore runs only when the
        // item is a TriggerBoxAchievementUnlocker.
        base.RestoreLandmarkItem(landmarkItem);

        if (landmarkItem is TriggerBoxAchievementUnlocker)
            ((landmarkItem as TriggerBoxAchievementUnlocker)).Restore (this);
    }
    
    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("TriggersHitFlags", triggersHitFlags);
    }

    public RGD_TriggerBoxAchievementUnlocker(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "TriggersHitFlags":
                    triggersHitFlags = e.Value.ObjToValue<ulong>();
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        triggersHitFlags = 0;
    }
    #endregion
}
