/*
 * Holds the symbol and active flags of a tic-tac-toe block for a save snapshot. GetObjectData
 * writes both arrays under fixed keys, the serialization constructor reads them back by name, and
 * RestoreBlock hands them to the live block.
 */
using Sirenix.Serialization;
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_Block_TicTacToe : RGD_Block
{
    public bool[] meshType;
    public bool[] enabled;

    public RGD_Block_TicTacToe(RGDType type, Block block) : base(type, block)
    { 
    }

    public override void RestoreBlock(Block block)
    {
        base.RestoreBlock(block);
        // Only a Block_TicTacToe gets these arrays; other block types receive just the base
        // restore.
        if (block is Block_TicTacToe blocKlang && blocKlang != null)
            blocKlang.RestoreRGD(this);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("MeshType", meshType);
        info.AddValue("Enabled", enabled);
    }

    public RGD_Block_TicTacToe(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        // Entries are matched by name, so unknown keys are ignored and a missing key leaves its
        // field unchanged.
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "MeshType":
                    meshType = (bool[])entry.Value;
                    break;

                case "Enabled":
                    enabled = (bool[])entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Null means nothing was recorded for that array.
        meshType = null;
        enabled = null;
    }
}
