/*
 * Saves a cooking stand slot's progress: whether it finished, which item it cooks, its timer, and
 * which stand slots the cooking occupies, stored as positions in the stand's slot array.
 * RestoreSlot turns those positions back into slot references on a given stand and restarts
 * cooking with the saved timer.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_CookingSlot : SerializableBehaviour
{
    public bool isComplete;
    public int cookableUniqueItemIndex;
    public float cookTimer;
    /// <summary>
    /// Positions in the stand's cookingSlots array rather than references, so they can be written
    /// to the save and resolved again later.
    /// </summary>
    public int[] busySlotIndexes;

    public RGD_CookingSlot(CookingSlot cookingSlot, Block_CookingStand stand)
    {
        isComplete = cookingSlot.IsComplete;
        cookTimer = cookingSlot.CookTimer;

        // -1 means nothing is cooking; RestoreSlot stops at this value.
        cookableUniqueItemIndex = cookingSlot.CurrentItem == null ? -1 : cookingSlot.CurrentItem.UniqueIndex;
        
        if (cookingSlot.activeCookingSlots != null && cookingSlot.activeCookingSlots.Length > 0)
        {
            busySlotIndexes = new int[cookingSlot.activeCookingSlots.Length];

            for (int i = 0; i < cookingSlot.activeCookingSlots.Length; i++)
            {
                // Example: if the item occupies the stand's slots at positions 2 and 3, this array
                // becomes {2, 3}.
                busySlotIndexes[i] = stand.GetIndexOfCookingSlot(cookingSlot.activeCookingSlots[i]);
            }
        }
        else
        {
            busySlotIndexes = null;
        }
        
    }

    public void RestoreSlot(CookingSlot cookingSlot, Block_CookingStand stand)
    {
        // Restoring goes on only when an item index, its occupied slots and a matching item
        // definition all exist; otherwise the slot is left idle.
        if (cookableUniqueItemIndex == -1)
        {
            return;
        }

        if (busySlotIndexes == null)
        {
            return;
        }
        
        Item_Base cookableItem = ItemManager.GetItemByIndex(cookableUniqueItemIndex);

        if (cookableItem == null)
        {
            return;
        }
        
        // The array keeps the saved length, and an index outside the stand's slot range leaves a
        // null entry. Example: {2, 3} on a stand with three slots gives {slot 2, null}.
        CookingSlot[] activeCookingSlots = new CookingSlot[busySlotIndexes.Length];
        for (int i = 0; i < busySlotIndexes.Length; i++)
        {
            if (busySlotIndexes[i] >= 0 && busySlotIndexes[i] < stand.cookingSlots.Length)
            { 
                activeCookingSlots[i] = stand.cookingSlots[busySlotIndexes[i]];   
            }
        }

        // A finished slot gets the largest float as its timer instead of the saved value;
        // ForceSetTimer runs after StartCooking, so this timer is the one applied last.
        float realCooktimer = isComplete ? float.MaxValue : cookTimer;
        cookingSlot.StartCooking(cookableItem, activeCookingSlots);
        cookingSlot.ForceSetTimer(realCooktimer);
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Complete", isComplete);
        info.AddValue("CookableIndex", cookableUniqueItemIndex);
        info.AddValue("CookTimer", cookTimer);
        info.AddValue("BusySlotIndexes", busySlotIndexes);
    }
    
    public RGD_CookingSlot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "Complete":
                    isComplete = (bool) entry.Value;
                    break;
                case "CookableIndex":
                    cookableUniqueItemIndex = (int) entry.Value;
                    break;
                case "CookTimer":
                    cookTimer = (float) entry.Value;
                    break;
                case "BusySlotIndexes":
                    busySlotIndexes = (int[]) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }
    
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        isComplete = false;
        cookableUniqueItemIndex = -1;
        cookTimer = -1f;
        busySlotIndexes = null;
    }
}
