/*
 * Saves a cooking stand block: its object index, fuel state and one RGD_CookingSlot per stand
 * slot, in the stand's order. Restoring goes through RestoreBlock, which casts to
 * Block_CookingStand and calls RestoreStand; RestoreStand refills fuel and then hands each saved
 * slot the stand slot at the same position. Subclasses override RestoreStand to restore extra
 * parts after this base work.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_CookingStand : RGD_Block
{
    public uint cookingStandObjectIndex;

    public float fuelTimer;
    public int fuelCount;

    public List<RGD_CookingSlot> cookingSlots = new List<RGD_CookingSlot>();

    public RGD_CookingStand(RGDType type, Block_CookingStand stand) : base(RGDType.Block_CookingStand, stand)
    {
        cookingStandObjectIndex = stand.ObjectIndex;
        // Without a fuel component the fuel fields keep their field defaults of zero.
        if (stand.fuel != null)
        {
            fuelTimer = stand.fuel.GetTimer();
            fuelCount = stand.fuel.GetFuelCount();
        }
            
        // One record per stand slot, so list position i matches stand.cookingSlots[i] when
        // restoring.
        for (var i = 0; i < stand.cookingSlots.Length; i++)
        {
            var cookingSlot = stand.cookingSlots[i];
            RGD_CookingSlot rgdCookingSlot = new RGD_CookingSlot(cookingSlot, stand);
            cookingSlots.Add(rgdCookingSlot);
        }
    }

    public override void RestoreBlock(Block block)
    {
        base.RestoreBlock(block);
        var stand = block as Block_CookingStand;
        if (stand != null)
        {
            RestoreStand(stand);
            return;
        }
        // Reached only when the block is not a Block_CookingStand; nothing beyond the base restore
        // happens then.
        Debug.LogError("Trying to restore a cookingstand, block casting failed");
    }

    public virtual void RestoreStand(Block_CookingStand stand)
    {
        if (stand == null)
        {
            Debug.Log("NULL, could not restore cookingstand because stand was null");
            return;
        }
        
        // restore fuel
        if (stand.fuel != null)
        {
            // -1 is the value SetDefaults assigns and marks fuel data that is not applied.
            if (fuelCount != -1)
            {
                stand.fuel.AddFuel(fuelCount);
            }

            if (fuelTimer != -1f)
            {
                stand.fuel.ForceSetTimer(fuelTimer);
            }
        }

        if (cookingSlots != null)
        {
            // Saved slot i is restored into the stand's slot i, and each RestoreSlot also gets the
            // stand so it can resolve occupied slot positions.
            for (var i = 0; i < cookingSlots.Count; i++)
            {
                var slot = cookingSlots[i];
                var standSlot = stand.cookingSlots[i];
                slot.RestoreSlot(standSlot, stand);
            }
        }
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("CookingStandObjectIndex", cookingStandObjectIndex);
        info.AddValue("FuelTimer", fuelTimer);
        info.AddValue("FuelCount", fuelCount);
        info.AddValue("CookingSlots", cookingSlots);
    }

    public RGD_CookingStand(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "CookingStandObjectIndex":
                    cookingStandObjectIndex = (uint) entry.Value;
                    break;
                case "FuelTimer":
                    fuelTimer = (float) entry.Value;
                    break;
                case "FuelCount":
                    fuelCount = (int) entry.Value;
                    break;
                case "CookingSlots":
                    cookingSlots = (List<RGD_CookingSlot>) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        cookingStandObjectIndex = 0;
        fuelTimer = -1f;
        fuelCount = -1;
        cookingSlots = null;
    }
}
