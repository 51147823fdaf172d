/*
 * Saves a player's inventory slots, equipment slots and selected hotbar index, and writes them
 * back into a PlayerInventory. Converting slots to and from RGD_Slot arrays is left to the
 * inventory's GetRGDSlots, GetRGDSlotsEquip, SetSlotsFromRGD and SetEquipSlotsFromRGD methods.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_PlayerInventory : SerializableBehaviour
{
    public RGD_Slot[] slots;
    public RGD_Slot[] equipSlots;
    public int hotslotIndex;

    public RGD_PlayerInventory(PlayerInventory inventory)
    {
        // The inventory and its hotbar must both be non-null here, as they are dereferenced
        // without a check.
        hotslotIndex = inventory.hotbar.GetSelectedSlotIndex();
        slots = inventory.GetRGDSlots();
        equipSlots = inventory.GetRGDSlotsEquip();
    }

    public void RestoreInventory(PlayerInventory inventory)
    {
        if (inventory == null)
        {
            return;
        }

        inventory.SetSlotsFromRGD(this.slots);
        inventory.SetEquipSlotsFromRGD(this.equipSlots);
        // Slots are restored even when there is no hotbar; only the selection step needs it.
        if(inventory.hotbar != null)
        {
            inventory.hotbar.SetSelectedSlotIndex(hotslotIndex);
            // After the index is stored, the slot at that index is selected, so hotslotIndex must
            // refer to a slot that GetSlot can return.
            inventory.hotbar.SelectHotslot(inventory.GetSlot(hotslotIndex));
        }
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Slots", slots);
        info.AddValue("EquipSlots", equipSlots);
        info.AddValue("HotslotIndex", hotslotIndex);
    }

    public RGD_PlayerInventory(SerializationInfo info, StreamingContext sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                case "Slots":
                    // "as" leaves the array null, rather than throwing, if the stored value is not
                    // an RGD_Slot array.
                    slots = (current.Value as RGD_Slot[]);
                    break;
                case "HotslotIndex":
                    // Convert.ToInt32 accepts any convertible stored type, so a boxed short or
                    // long reads as well as an int.
                    hotslotIndex = Convert.ToInt32(current.Value);
                    break;
                case "EquipSlots":
                    equipSlots = (current.Value as RGD_Slot[]);
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        slots = null;
        equipSlots = null;
        hotslotIndex = 0;
    }
}
