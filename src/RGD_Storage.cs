/*
 * Extends a block save with the slots of its storage inventory, an open flag, and the storage's
 * object index. RestoreInventory writes the saved slots back through SetSlotsFromRGD, and leaves
 * the inventory unchanged when either the inventory or the saved slots are null.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Storage : RGD_Block
{
    public RGD_Slot[] slots;
    public bool isOpen;
    public uint storageObjectIndex;

    public RGD_Storage(RGDType type, Block block, uint storageObjectIndex, Inventory inventory, bool isOpen) : base(type, block)
    {
        this.storageObjectIndex = storageObjectIndex;
        this.isOpen = isOpen;
        // The inventory is dereferenced without a check, so the caller must pass one.
        slots = inventory.GetRGDSlots();
    }

    public void RestoreInventory(Inventory inventory)
    {
        if(inventory == null)
        {
            return;
        }

        // Null slots, for example from a record read without a "Slots" entry, leave the
        // inventory's current contents as they are.
        if(slots != null)
            inventory.SetSlotsFromRGD(slots);
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Slots", slots);
        info.AddValue("IsOpen", isOpen);
        // The object index goes under the key "ObjectIndex", and the reading switch below must use
        // the same string.
        info.AddValue("ObjectIndex", storageObjectIndex);
    }

    public RGD_Storage(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                case "Slots":
                    slots = (current.Value as RGD_Slot[]);
                    break;
                case "IsOpen":
                    // Convert.ToBoolean and Convert.ToUInt32 accept any convertible stored type
                    // instead of requiring an exact boxed bool or uint.
                    isOpen = Convert.ToBoolean(current.Value);
                    break;
                case "ObjectIndex":
                    storageObjectIndex = Convert.ToUInt32(current.Value);
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        slots = null;
        isOpen = false;
        storageObjectIndex = 0;
    }
}
