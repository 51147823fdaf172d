/*
 * Records one cooking table slot as its index plus a serializable copy of the item in it, and puts
 * that item back into a slot on restore.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_CookingPot_Slot : SerializableBehaviour
{
    public int slotIndex;

    public RGD_ItemInstance rgdItemInstance;

    public RGD_CookingPot_Slot(CookingTable_Slot slot)
    {
        slotIndex = slot.Index;
        // An empty slot stores null here, and RestoreSlot then leaves the target slot untouched.
        rgdItemInstance = slot.CurrentItem == null ? null : new RGD_ItemInstance(slot.CurrentItem);
    }

    public void RestoreSlot(CookingTable_Slot slot)
    {
        if (rgdItemInstance != null)
        {
            // The saved slotIndex is not used here; the caller chooses which slot to pass in.
            slot.InsertItem(null, rgdItemInstance.GetRealInstance());
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("SlotIndex", slotIndex);
        info.AddValue("RGDItemInstance", rgdItemInstance);
    }
    
    public RGD_CookingPot_Slot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "SlotIndex":
                    slotIndex = (int) entry.Value;
                    break;
                case "RGDItemInstance":
                    rgdItemInstance = Helper.ObjToValue<RGD_ItemInstance>(entry.Value);
                    break;
                case "ItemIndex": // old way, replaced with itemInstance
                    // An item already read from RGDItemInstance is kept; otherwise the old item
                    // index becomes a single item at its maximum uses. If the index matches no
                    // item, the slot stays empty, and a later RGDItemInstance entry still replaces
                    // whatever was built here.
                    int itemIndex = (int) entry.Value;
                    if (rgdItemInstance == null)
                    {
                        Item_Base item = ItemManager.GetItemByIndex(itemIndex);
                        if (item != null)
                        {
                            rgdItemInstance = new RGD_ItemInstance(new ItemInstance(item, 1, item.MaxUses, ""));
                        }
                    }
                    break;
            }
        }
    }
    
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // -1 marks a slot record with no known index.
        slotIndex = -1;
        rgdItemInstance = null;
    }
}
