/*
 * Saves the grab-stone timer of a stone bird's grab-stone state and writes it back on load, after
 * the base state has been restored. A missing entry restores the timer as zero.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_Stonebird_GrabStone : RGD_AI_State
{
    public float grabStoneTimer;

    public RGD_Stonebird_GrabStone(AI_State_StoneBird_GrabStone state) : base(state)
    {
        this.grabStoneTimer = state.grabStoneTimer;
    }

    public override void Restore(AI_State state)
    {
        base.Restore(state);

        // The as cast yields null for any other state type, so such a state gets only the base
        // restore.
        AI_State_StoneBird_GrabStone grabStoneState = state as AI_State_StoneBird_GrabStone;
        if(grabStoneState != null)
        {
            grabStoneState.grabStoneTimer = this.grabStoneTimer;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // The key must match the case label below, or the timer loads as zero.
        info.AddValue("GrabStoneTimer", grabStoneTimer);
    }

    public RGD_Stonebird_GrabStone(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator serializationEnumerator = info.GetEnumerator();
        while (serializationEnumerator.MoveNext())
        {
            SerializationEntry entry = serializationEnumerator.Current;

            switch (entry.Name)
            {
                case "GrabStoneTimer":
                    this.grabStoneTimer = Helper.ObjToValue<float>(entry.Value);
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        this.grabStoneTimer = default(float);
    }
}
