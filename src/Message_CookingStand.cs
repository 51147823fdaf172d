/*
 * Serializable network messages for cooking stand actions. Each one carries the stand's
 * ObjectIndex, which is passed to the base as the object ID and kept again in
 * cookingstandObjectIndex. Item and slot references become ints when the message is built, using
 * the item's UniqueIndex and slot positions from GetIndexOfCookingSlot. CookingStand.Deserialize
 * maps these ints back to objects.
 */
using System;
using Steamworks;

[Serializable]
public class Message_CookingStand : Message_NetworkBehaviour_ID_SteamID
    {
    public uint cookingstandObjectIndex;

    public Message_CookingStand(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, Block_CookingStand stand)
        : base(type, behaviour, stand.ObjectIndex, steamID)
    {
        cookingstandObjectIndex = stand.ObjectIndex;
    }
}

[Serializable]
public class Message_CookingStand_Insert : Message_CookingStand
{
    public int itemToInsertIndex;
    /// <summary>
    /// The receiver treats null as "choose slots for the item", an empty array as an error, and
    /// otherwise maps each index; this constructor always sizes it to emptySlots.
    /// </summary>
    public int[] emptySlotIndexes;

    public Message_CookingStand_Insert(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, Block_CookingStand stand, Item_Base itemToInsert, CookingSlot[] emptySlots)
        : base(type, behaviour, steamID, stand)
    {
        itemToInsertIndex = itemToInsert.UniqueIndex;

        emptySlotIndexes = new int[emptySlots.Length];

        for (int i = 0; i < emptySlots.Length; i++)
        {
            // Each slot is stored as its position in the stand, the same position the receiver
            // checks against cookingSlots.
            emptySlotIndexes[i] = stand.GetIndexOfCookingSlot(emptySlots[i]);
        }
    }
}

[Serializable]
public class Message_CookingStand_SlotComplete : Message_CookingStand
{
    /// <summary>
    /// Position of the finished slot in the stand's cookingSlots array; the receiver ignores values
    /// outside its range.
    /// </summary>
    public int cookingSlotIndex;

    public Message_CookingStand_SlotComplete(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, Block_CookingStand stand, int cookingSlotIndex)
        : base(type, behaviour, steamID, stand)
    {
        this.cookingSlotIndex = cookingSlotIndex;
    }
}

[Serializable]
public class Message_CookingStand_Collect : Message_CookingStand
{
    public int slotToCollectIndex;

    public Message_CookingStand_Collect(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, Block_CookingStand stand, CookingSlot slotToCollect)
        : base(type, behaviour, steamID, stand)
    {
        // Stored as a position so the receiver can range-check it before calling CollectItem.
        slotToCollectIndex = stand.GetIndexOfCookingSlot(slotToCollect);
    }
}

[Serializable]
public class Message_CookingStand_IncrementFuel : Message_CookingStand
{
    /// <summary>
    /// Signed amount that CookingStand passes on to Block_CookingStand.IncrementFuel.
    /// </summary>
    public int incrementAmount;

    public Message_CookingStand_IncrementFuel(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, Block_CookingStand stand, int incrementAmount)
        : base(type, behaviour, steamID, stand)
    {
        this.incrementAmount = incrementAmount;
    }
}
