/*
 * Water purifier stand where finished slots are collected into a held fluid item rather than added
 * to the inventory as a new item. Update reflects slot states in two fluid displays, one stepped
 * by the number of slots still cooking and one by the number of finished slots. Collecting accepts
 * a held salt-water item, which is replaced by the item its own cooking result names, or a held
 * item of the result's fluid type that is not full, which gains one use. The prompt and the
 * collect message follow the base class's host and client split.
 */
using Steamworks;
using UnityEngine;

public class Block_CookingStand_Purifier : Block_CookingStand
{
    [SerializeField]
    private FluidComponent freshWater;

    [SerializeField]
    private FluidComponent saltWater; 

    protected override void Update()
    {
        base.Update();

        if (saltWater != null)
        {
            // The salt-water display is hidden when no slot is cooking; otherwise its step equals
            // the cooking count, so two of three slots cooking gives step 2.
            int activeAmount = GetActiveSlotCount();
            if (activeAmount == 0)
            {
                saltWater.HideFluid(false);
            }
            else
            {
                saltWater.SetStep(activeAmount);
            }
        }

        if (freshWater != null)
        {
            // The fresh-water display is stepped by the number of finished slots in the same way.
            int completeAmount = GetCompleteSlotCount();
            if (completeAmount == 0)
            {
                freshWater.HideFluid(false);
            }
            else
            {
                freshWater.SetStep(completeAmount);
            }
        }
    }

    public override bool CollectItem(CookingSlot cookingSlot, Network_Player player)
    {
        if (cookingSlot == null)
            return false;

        // For a remote player the slot is only reset, because inventory changes are made only on
        // the peer where that player is local.
        if (player != null && !player.IsLocalPlayer)
        {
            if (cookingSlot.connectedSlot != null)
            {
                cookingSlot.connectedSlot.ResetSlot();
            }
            else
            {
                cookingSlot.ResetSlot();
            }
            return true;
        }

        // For the local player, collecting needs a held fluid item; anything else returns false
        // and leaves the slot complete.
        if (player == null || player.Inventory == null)
            return false;

        ItemInstance hotSelectedItem = player.Inventory.GetSelectedHotbarItem();

        if (hotSelectedItem == null || hotSelectedItem.settings_consumeable == null || hotSelectedItem.settings_consumeable.FoodForm != FoodForm.Fluid)
        {
            return false;
        }

        // With salt water held, one unit is removed and the item named by its cooking result is
        // added to the same hotbar slot with its uses set to 1, and then the stand slot is reset.
        if(hotSelectedItem.settings_consumeable.FoodType == FoodType.SaltWater)
        {
            Item_Base emptyGlass = hotSelectedItem.settings_cookable.CookingResult.item;

            Slot hotbarSlot = player.Inventory.GetSelectedHotbarSlot();

            if (emptyGlass == null || hotbarSlot == null)
                return false;

            player.Inventory.RemoveSelectedHotSlotItem(1);
            player.Inventory.AddItem(emptyGlass.UniqueName, hotbarSlot, 1);
            hotbarSlot.SetUses(1);

            if (cookingSlot.connectedSlot != null)
            {
                cookingSlot.connectedSlot.ResetSlot();
            }
            else
            {
                cookingSlot.ResetSlot();
            }

            return true;
        }
        else
        {
            if (hotSelectedItem == null)
                return false;

            // Otherwise the held item must share the finished item's fluid type and must not be
            // full, in which case it gains one use; a full item returns false and the slot stays
            // complete.
            Cost result = cookingSlot.CurrentItem.settings_cookable.CookingResult;
            if (hotSelectedItem.settings_consumeable.FoodType == result.item.settings_consumeable.FoodType && !hotSelectedItem.HasMaxUses)
            {
                player.Inventory.GetSelectedHotbarSlot().IncrementUses(1, true);

                if (cookingSlot.connectedSlot != null)
                {
                    cookingSlot.connectedSlot.ResetSlot();
                }
                else
                {
                    cookingSlot.ResetSlot();
                }
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Replaces the base pick-up prompt. The fill prompt appears only when the held fluid item is
    /// salt water, or matches the result's type and is not full. A non-fluid item hides the texts,
    /// and a non-matching fluid leaves the text as it was.
    /// </summary>
    protected override void CheckForCollecting(CookingSlot slot)
    {
        ItemInstance hotSelectedItem = playerNetwork.Inventory.GetSelectedHotbarItem();
        if (hotSelectedItem != null && hotSelectedItem.settings_consumeable.FoodForm == FoodForm.Fluid)
        {
            Cost result = slot.CurrentItem.settings_cookable.CookingResult;

            if (hotSelectedItem.settings_consumeable.FoodType == FoodType.SaltWater)
            {
                displayTextManager.ShowText(Helper.GetTerm("Game/FillWater"), MyInput.Keybinds["Interact"].MainKey, 0);

                if (MyInput.GetButtonDown("Interact"))
                {
                    displayTextManager.HideDisplayTexts();

                    Message_CookingStand_Collect message = new Message_CookingStand_Collect(Messages.CookingStand_CollectItem, playerNetwork.Network.NetworkIDManager, playerNetwork.steamID, this, slot);
                    if (Raft_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        CollectItem(slot, playerNetwork);
                    }
                    else
                    {
                        playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
            else if (hotSelectedItem.settings_consumeable.FoodType == result.item.settings_consumeable.FoodType && !hotSelectedItem.HasMaxUses)
            {
                displayTextManager.ShowText(Helper.GetTerm("Game/FillWater"), MyInput.Keybinds["Interact"].MainKey, 0);

                if (MyInput.GetButtonDown("Interact"))
                {
                    displayTextManager.HideDisplayTexts();
                    Message_CookingStand_Collect message = new Message_CookingStand_Collect(Messages.CookingStand_CollectItem, playerNetwork.Network.NetworkIDManager, playerNetwork.steamID, this, slot);
                    if (Raft_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        CollectItem(slot, playerNetwork);
                    }
                    else
                    {
                        playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
        }
        else
        {
            displayTextManager.HideDisplayTexts();
        }
    }

    /// <summary>
    /// Counts slots that are busy but not complete, meaning they are still cooking.
    /// </summary>
    private int GetActiveSlotCount()
    {
        int counter = 0;

        for (int i = 0; i < this.cookingSlots.Length; i++)
        {
            if (this.cookingSlots[i].IsBusy && !this.cookingSlots[i].IsComplete)
            {
                counter++;
            }
        }
        return counter;
    }

    private int GetCompleteSlotCount()
    {
        int counter = 0;

        for (int i = 0; i < this.cookingSlots.Length; i++)
        {
            if (this.cookingSlots[i].IsComplete)
            {
                counter++;
            }
        }
        return counter;
    }
}
