/*
 * Saves one plantation slot: its position in the plot, the plant's item index and object index,
 * grow timer, water state and the plant's yield as item index and amount pairs. GetYield turns the
 * saved pairs back into Cost objects by looking each item up through ItemManager.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_PlantationSlot : SerializableBehaviour
{
    public int uniquePlantIndex;
    public int plantationSlotIndex;
    public uint plantObjectIndex;
    public float growTimer;
    public bool hasWater;
    public List<RGD_Yield> yields = new List<RGD_Yield>();

    public RGD_PlantationSlot(PlantationSlot plantationSlot, int plantationSlotIndex)
    {
        // The position is stored for every slot, planted or not.
        this.plantationSlotIndex = plantationSlotIndex;
        if (plantationSlot.plant != null)
        {
            Plant plant = plantationSlot.plant;
            hasWater = plantationSlot.hasWater;
            uniquePlantIndex = plant.item.UniqueIndex;
            plantObjectIndex = plant.pickupComponent.networkID.ObjectIndex;
            growTimer = plant.GetGrowTimer();
            // Each yield entry is copied into an RGD_Yield so only the item index and amount are
            // kept.
            foreach (Cost yield in plant.pickupComponent.yieldHandler.Yield)
            {
                RGD_Yield yieldSer = new RGD_Yield(yield);
                yields.Add(yieldSer);
            }
        }
        else
        {
            // An empty slot gets -1 as its plant index, which RGD_Cropplot checks to skip it; the
            // object index and grow timer keep their field defaults of zero.
            hasWater = false;
            uniquePlantIndex = -1;
        }
    }

    /// <summary>
    /// Returns null when no yield list exists, which tells RGD_Cropplot to keep the plant's yield;
    /// null entries in the list are skipped. Example: saved entries (item 5, amount 3) and null
    /// give a one-element list with amount 3 and the item found for index 5.
    /// </summary>
    public List<Cost> GetYield()
    {
        if (yields == null)
        {
            return null;
        }

        List<Cost> cost = new List<Cost>();
        foreach (RGD_Yield yield in yields)
        {
            if (yield != null)
            {
                Cost c = new Cost();
                c.amount = yield.amount;
                c.item = ItemManager.GetItemByIndex(yield.uniqueItemIndex);
                cost.Add(c);
            }
        }
        
        return cost;
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);   
        info.AddValue("PlantIndex", uniquePlantIndex);
        info.AddValue("PlantSlot", plantationSlotIndex);
        info.AddValue("GrowTimer", growTimer);
        info.AddValue("Yield", yields);
        info.AddValue("PlantObjectIndex", plantObjectIndex);

        info.AddValue("HasWater", hasWater);
    }
    
    public RGD_PlantationSlot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "PlantIndex":
                    uniquePlantIndex = (int) entry.Value;
                    break;
                case "PlantSlot":
                    plantationSlotIndex = (int) entry.Value;
                    break;
                case "GrowTimer":
                    growTimer = (float) entry.Value;
                    break;
                case "Yield":
                    yields = (List<RGD_Yield>) entry.Value;
                    break;
                case "PlantObjectIndex":
                    plantObjectIndex = (uint)entry.Value;
                    break;
                case "HasWater":
                    hasWater = (bool) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        uniquePlantIndex = -1;
        plantationSlotIndex = 0;
        growTimer = -1f;
        plantObjectIndex = 0;
        // Null here leads GetYield to return null.
        yields = null;
        hasWater = false;
    }
}
