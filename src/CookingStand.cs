/*
 * Network side of a cooking stand block. It adds its network ID once placed and removes it on
 * destroy. Deserialize turns insert, slot-complete, fuel and collect messages into calls on
 * Block_CookingStand, mapping the message's integer indexes back to items and to entries of the
 * block's cookingSlots array. Handled cases return the block's result; the slot-complete case,
 * unhandled types and a missing block return false.
 */
using System;
using Steamworks;
using UnityEngine;

public class CookingStand : MonoBehaviour_ID_Network, IBlockPlaced
{
	/// <summary>
	/// Fetched in Start, and fetched again in Deserialize if a message arrives first.
	/// </summary>
	private Raft_Network network;

    #region Public Fields

    #region Serializable

    public Block_CookingStand blockCookingStand;

    #endregion

    #endregion

    #region Monobehaviours

    protected virtual void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
    }

    protected override void OnDestroy() 
	{
        base.OnDestroy();
        NetworkIDManager.RemoveNetworkID(this);
    }

    /// <summary>
    /// Fills the block reference in the editor from the same GameObject if it was left empty.
    /// </summary>
    public void OnValidate()
    {
        if (blockCookingStand == null)
        {
            blockCookingStand = GetComponent<Block_CookingStand>();
        }
    }

    #endregion

    public void OnBlockPlacedInterface() => NetworkIDManager.AddNetworkID(this, typeof(CookingStand));
    
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }
        switch (msg.Type)
        {
        case Messages.CookingStand_InsertItem:
                Message_CookingStand_Insert insertMessage = msg as Message_CookingStand_Insert;

                Item_Base itemToCook = ItemManager.GetItemByIndex(insertMessage.itemToInsertIndex);

                Network_Player inserter = network.GetPlayerFromID(insertMessage.SteamID);

                if (blockCookingStand != null)
                {
                    CookingSlot[] emptySlots = null;
                    // Three cases: a null index array lets the block choose the slots for the
                    // item, a non-empty one is mapped index by index, and an empty one is logged
                    // and leaves emptySlots null for InsertItem.
                    if (insertMessage.emptySlotIndexes == null)
                    {

                        emptySlots = blockCookingStand.GetCookingSlotsForItem(itemToCook);

                    }
                    else if (insertMessage.emptySlotIndexes.Length != 0)
                    {

                        emptySlots = new CookingSlot[insertMessage.emptySlotIndexes.Length];
                        for (int i = 0; i < insertMessage.emptySlotIndexes.Length; i++)
                        {
                            int index = insertMessage.emptySlotIndexes[i];
                            // Out-of-range indexes leave a null entry at that position: indexes
                            // [0, 7] with 4 slots give [slot 0, null].
                            if (index >= 0 && index < blockCookingStand.cookingSlots.Length)
                            {
                                emptySlots[i] = blockCookingStand.cookingSlots[insertMessage.emptySlotIndexes[i]];
                            }

                        }
                    }
                    else
                    {

                        Debug.LogError("Could not insert item into cookingslot, cookingslotindex was out of range of cookingslot");

                    }

                    return blockCookingStand.InsertItem(itemToCook, emptySlots, inserter);
                }
        // Reached only when there is no block, so the message is reported as unhandled.
        break;
        case Messages.CookingStand_SlotComplete:
                Message_CookingStand_SlotComplete completeMessage = msg as Message_CookingStand_SlotComplete;

                int completeIndex = completeMessage.cookingSlotIndex;
                // The index is range-checked against cookingSlots, and an out-of-range value is
                // ignored.
                if (completeIndex >= 0 && completeIndex < blockCookingStand.cookingSlots.Length)
                {
                    CookingSlot completeSlot = blockCookingStand.cookingSlots[completeIndex];
                    // Marks the slot complete directly instead of waiting for its timer; the case
                    // still returns false.
                    completeSlot.OnComplete();
                }
                break;
            case Messages.CookingStand_IncrementFuel:
                Message_CookingStand_IncrementFuel incrementFuelMessage = msg as Message_CookingStand_IncrementFuel;
                if (network == null)
                {
					Debug.Log("Network was null when trying to increment/decrement fuel, Cookingstand.cs");
                }
                // The amount is a signed int, and the block's result is returned for it.
                return blockCookingStand.IncrementFuel(incrementFuelMessage.incrementAmount, network.GetPlayerFromID(incrementFuelMessage.SteamID));
        case Messages.CookingStand_CollectItem:
                Message_CookingStand_Collect collectMessage = msg as Message_CookingStand_Collect;

                // The slot index is checked against the array before use; a failed check falls
                // through to false.
                if (blockCookingStand != null && collectMessage.slotToCollectIndex >= 0 && collectMessage.slotToCollectIndex < blockCookingStand.cookingSlots.Length)
                {
                    CookingSlot collectSlot = blockCookingStand.cookingSlots[collectMessage.slotToCollectIndex];
                    if (collectSlot != null)
                    {
                        return blockCookingStand.CollectItem(collectSlot, network.GetPlayerFromID(collectMessage.SteamID));
                    }
                }
                break;
        default: break;
        }

        return false;
    }
}
