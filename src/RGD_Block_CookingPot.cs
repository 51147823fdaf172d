/*
 * Wraps a ready-made cooking pot record alongside the usual block state; on restore it applies the
 * block state first and then hands the pot record to the block's CookingTable component.
 */
using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// RGD based on CookingPot
/// </summary>
[Serializable]
public class RGD_Block_CookingPot : RGD_Block
{
    /// <summary>
    /// Takes an already built RGD_CookingPot and stores that reference rather than capturing pot
    /// state itself.
    /// </summary>
    public RGD_Block_CookingPot(Block block, RGD_CookingPot rgdCookingTable) : base(RGDType.Block_CookingPot, block)
    {
        this.rgdCookingTable = rgdCookingTable;
    }

    public override void RestoreBlock(Block block)
    {
        base.RestoreBlock(block);
        // If the block carries no CookingTable component, only the base block state is restored.
        CookingTable cookingTable = block.GetComponent<CookingTable>();
        if (cookingTable != null)
        {
            cookingTable.RestoreCookingPot(this.rgdCookingTable);
        }
    }


    public RGD_CookingPot rgdCookingTable;

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("CookingTable", rgdCookingTable);
    }
    public RGD_Block_CookingPot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                // Both the CookingPot and CookingTable keys load the same field, while
                // GetObjectData writes only CookingTable.
                case "CookingPot":
                case "CookingTable":
                    this.rgdCookingTable = (RGD_CookingPot)current.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        this.rgdCookingTable = null;
    }
}
