/*
 * Save record for a shark bait block that adds no fields of its own and defers to the base block
 * record; restoring calls the bait's water-hit handling again.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Sharkbait : RGD_Block
{
    public RGD_Sharkbait(RGDType type, SharkBait sharkbait) : base(type, sharkbait)
    {

    }

    /// <summary>
    /// Restores a given sharbait to its saved state.
    /// </summary>
    public void RestoreSharbait (SharkBait sharkbait)
    {
        // A null bait is skipped, so restoring then does nothing.
        if (sharkbait == null)
            return;

        sharkbait.OnHitWater();
    }

    #region Serialization

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
    }

    public RGD_Sharkbait(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {

    }
    /// <summary>
    /// Only the base record's defaults apply.
    /// </summary>
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
    }

    #endregion
}
