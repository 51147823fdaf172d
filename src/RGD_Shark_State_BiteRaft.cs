/*
 * Saves a shark's block-attack AI state and puts it back on load. The constructor copies the
 * targeted block's object index and the biting flag from a live state. GetObjectData writes them
 * as "TargetBlock" and "IsBitingRaft", and the serialization constructor reads them back by name.
 * Restore applies them to a live state, looks the block up again by index while biting, and
 * restarts the attack whenever a target block is set.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System;

#pragma warning disable 649

/// <summary>
/// Used for Serializing AI_State_Attack_Block_Shark
/// </summary>
[Serializable]
public class RGD_Shark_State_BiteRaft : RGD_AI_State
{
    public uint targetBlockIndex;
    public bool isBitingRaft;

    public RGD_Shark_State_BiteRaft(AI_State_Attack_Block_Shark state)
        : base(state)
    {
        // With no current target, targetBlockIndex stays at its field default of 0.
        if(state.currentTargetBlock != null)
        {
            targetBlockIndex = state.currentTargetBlock.ObjectIndex;
        }

        isBitingRaft = state.isBitingRaft;
    }

    public override void Restore(AI_State state)
    {
        base.Restore(state);

        // The as-cast gives null for any other AI_State type, so only the base restore runs for
        // those.
        AI_State_Attack_Block_Shark shark = state as AI_State_Attack_Block_Shark;

        if (shark != null)
        {
            shark.isBitingRaft = isBitingRaft;

            if (shark.isBitingRaft && targetBlockIndex >= 0)
            {
                shark.currentTargetBlock = BlockCreator.GetBlockByObjectIndex(targetBlockIndex);
            }

            // If the state is not biting, this checks whatever target block the live state already
            // holds, because no lookup was done above.
            if (shark.currentTargetBlock != null)
            {
                shark.foundBlockToAttack = true;
                // foundBlockToAttack is set before InitiateAttackOnBlock is called.
                shark.InitiateAttackOnBlock(shark.currentTargetBlock);
            }
        } 
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("TargetBlock", targetBlockIndex);
        info.AddValue("IsBitingRaft", isBitingRaft);
    }

    public RGD_Shark_State_BiteRaft(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            // Entries with other names are skipped, so any field without a matching entry keeps
            // its current value.
            switch (e.Name)
            {
                case "TargetBlock":
                    targetBlockIndex = e.Value.ObjToValue<uint>();
                    break;
                case "IsBitingRaft":
                    isBitingRaft = e.Value.ObjToValue<bool>();
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        targetBlockIndex = 0;
        isBitingRaft = false;
    }
    #endregion
}
