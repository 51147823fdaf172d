/*
 * Saves a crop plot block as its object index plus one RGD_PlantationSlot per plantation slot,
 * each tagged with its position. RestoreCropplot replants each saved plant from its template
 * through the plot, then reapplies water, growth and yield to the new plant.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Cropplot : RGD_Block
{
    public uint cropplotObjectIndex;

    public List<RGD_PlantationSlot> plantationSlots = new List<RGD_PlantationSlot>();

    public RGD_Cropplot(RGDType type, Cropplot cropplot) : base(type, cropplot)
    {
        cropplotObjectIndex = cropplot.ObjectIndex;
        for (int i = 0; i < cropplot.plantationSlots.Count; i++)
        {
            var slot = cropplot.plantationSlots[i];
            // The loop index becomes the slot's position, which RestoreCropplot uses to plant into
            // the same slot.
            RGD_PlantationSlot rgdSlot = new RGD_PlantationSlot(slot, i);
            plantationSlots.Add(rgdSlot);
        }   
    }

    public void RestoreCropplot(Cropplot plot, PlantManager plantManager)
    {
        if (plantationSlots != null)
        {
            foreach (var slot in plantationSlots)
            {
                // -1 marks an empty slot, so nothing is planted there.
                if (slot.uniquePlantIndex != -1)
                {
                    int plantationSlotIndex = slot.plantationSlotIndex;
                    Plant template = plantManager.GetPlantByIndex(slot.uniquePlantIndex);

                    if (template != null)
                    {
                        // The saved plant object index is passed along with the slot position; a
                        // null result skips the rest of this slot.
                        Plant leplant = plot.PlantSeed(template, slot.plantObjectIndex,
                                                       false, plantationSlotIndex);
                        if (leplant == null)
                        {
                            continue;
                        }

                        // Water is added only when the saved position lies within the plot's slot
                        // list, and the plant manager, if given, is told the plot was watered.
                        if (slot.hasWater && plantationSlotIndex < plot.plantationSlots.Count && plantationSlotIndex >= 0)
                        {
                            plot.plantationSlots[plantationSlotIndex].AddWater(false);
                            if (plantManager != null)
                            {
                                plantManager.SendOnCropplotModified(plot, PlantManager.ObjectModification.WATERED);
                            }
                        }
                        
                        // -1 means no saved grow timer, leaving the new plant's own timer. After
                        // the timer is set, the plant is completed at once if it already counts as
                        // fully grown.
                        if (slot.growTimer != -1)
                        {
                            leplant.SetGrowTimer(slot.growTimer);
                            if (leplant.ShouldBeFullyGrown())
                            {
                                leplant.Complete();
                            }
                        }

                        // A null yield list leaves the plant's yield as planted; an empty list is
                        // still applied.
                        var yield = slot.GetYield();
                        if (yield != null)
                        {
                            leplant.SetYield(yield);
                        }
                    }
                }
                
            }
        }
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);   
        info.AddValue("CropplotObjectIndex", cropplotObjectIndex);
        info.AddValue("PlantationSlots", plantationSlots);
    }
    
    public RGD_Cropplot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "CropplotObjectIndex":
                    cropplotObjectIndex = (uint) entry.Value;
                    break;
                case "PlantationSlots":
                    plantationSlots = (List<RGD_PlantationSlot>) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        cropplotObjectIndex = 0;
        plantationSlots = null;
    }
}
