/*
 * Saves whether a stone bird's drop-stone state is carrying a stone and how far its drop timer has
 * run, and applies both to the live state after the base state has been restored.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_Stonebird_DropStone : RGD_AI_State
{
    public bool hasStone;
    public float dropStoneTimer;

    public RGD_Stonebird_DropStone(AI_State_StoneBird_DropStone state) : base(state)
    {
        // HasStone and DropStoneTimer are read through properties of the live state.
        this.hasStone = state.HasStone;
        this.dropStoneTimer = state.DropStoneTimer;
    }

    public override void Restore(AI_State state)
    {
        base.Restore(state);

        AI_State_StoneBird_DropStone dropStoneState = state as AI_State_StoneBird_DropStone;
        // A state of any other type is left with only the base restore applied.
        if(dropStoneState != null)
        {
            // The flag goes through SetStoneModelState rather than being written to a plain field.
            dropStoneState.SetStoneModelState(this.hasStone);
            dropStoneState.DropStoneTimer = this.dropStoneTimer;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // The key names must match the case labels in the serialization constructor.
        info.AddValue("HasStone", hasStone);
        info.AddValue("DropStoneTimer", dropStoneTimer);
    }

    public RGD_Stonebird_DropStone(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator serializationEnumerator = info.GetEnumerator();
        while (serializationEnumerator.MoveNext())
        {
            SerializationEntry entry = serializationEnumerator.Current;

            switch (entry.Name)
            {
                case "HasStone":
                    this.hasStone = Helper.ObjToValue<bool>(entry.Value);
                    break;
                case "DropStoneTimer":
                    this.dropStoneTimer = Helper.ObjToValue<float>(entry.Value);
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // A save missing these entries restores a bird without a stone and with a zeroed timer.
        this.hasStone = false;
        this.dropStoneTimer = default(float);
    }
}
