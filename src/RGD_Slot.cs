/*
 * Compact save of one inventory slot: its slot index, item index, amount and uses, all as shorts,
 * plus the exclusive string. An itemIndex of short.MaxValue marks an empty slot. HasItem tests for
 * that value, and the ItemInstance property rebuilds a live instance through ItemManager, which
 * RestoreSlot then places into a Slot.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Slot : SerializableBehaviour
{
    public short slotIndex;
    public short itemIndex;
    public short itemAmount;
    public short itemUses;
    public string exclusiveString;

    public bool HasItem
    {
        // short.MaxValue (32767) means "empty"; any other value, 0 included, counts as an item.
        get { return (itemIndex != short.MaxValue); }
    }

    public ItemInstance ItemInstance
    {
        get
        {
            if (HasItem)
            {
                // Null when ItemManager has no item under this index, in which case the property
                // returns null even though HasItem is true.
                Item_Base baseItem = (Item_Base)ItemManager.GetItemByIndex(itemIndex);
                if(baseItem == null)
                {
                    return null;
                }
                // The empty string passed to the constructor is overwritten at once by the saved
                // exclusiveString in the initializer.
                return new ItemInstance(baseItem, itemAmount, itemUses, "")
                {
                    exclusiveString = this.exclusiveString
                };
            }
            return null;
        }
    }

    public RGD_Slot(Slot slot, int slotIndex)
    {
        // Casting to short keeps only the low 16 bits, so an int of 40000 becomes -25536; the same
        // applies to the item fields below.
        this.slotIndex = (short)slotIndex;
        if (slot != null && !slot.IsEmpty)
        {
            ItemInstance itemInstance = slot.itemInstance;
            if (itemInstance != null)
            {
                itemIndex = (short)itemInstance.UniqueIndex;
                itemAmount = (short)itemInstance.Amount;
                itemUses = (short)itemInstance.Uses;
                exclusiveString = itemInstance.exclusiveString;
            }
        }
    }

    public void RestoreSlot(Slot slot)
    {
        if (slot == null)
        {
            Debug.Log("Can't restore slot, slot is null");
            return;
        }
        if (HasItem)
        {
            // ItemInstance can be null even when HasItem is true (unknown index), so the slot can
            // end up cleared in that case as well.
            slot.SetItem(ItemInstance);
        }
        else
        {
            slot.SetItem(null);
        }
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("SlotIndex", slotIndex);
        info.AddValue("ItemIndex", itemIndex);
        info.AddValue("ItemAmount", itemAmount);
        info.AddValue("ItemUses", itemUses);
        info.AddValue("ExclusiveString" , exclusiveString);
    }

    public RGD_Slot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                case "SlotIndex":
                    // Each field is read through Helper.ObjToValue rather than by a direct cast,
                    // so the stored boxed type does not have to be exactly short.
                    slotIndex = Helper.ObjToValue<short>(current.Value);
                    break;
                case "ItemIndex":
                    itemIndex = Helper.ObjToValue<short>(current.Value);
                    break;
                case "ItemAmount":
                    itemAmount = Helper.ObjToValue<short>(current.Value);
                    break;
                case "ItemUses":
                    itemUses = Helper.ObjToValue<short>(current.Value);
                    break;
                case "ExclusiveString":
                    exclusiveString = Helper.ObjToValue<string>(current.Value);
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Both indexes fall back to short.MaxValue, so a record read without an "ItemIndex" entry
        // counts as an empty slot.
        slotIndex = short.MaxValue;
        itemIndex = short.MaxValue;
        itemAmount = 0;
        itemUses = 0;
        exclusiveString = "NONE";
    }
}
