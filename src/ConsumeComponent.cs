/*
 * Shows an eat or drink prompt for the selected hotbar item and consumes one use of it over the
 * network. Update rebuilds the prompt every frame and uses showingText to hide it once when its
 * conditions fail. OnUse sends a Message_Consume and applies the consumption directly only on the
 * host. It lowers the slot's uses on host and client alike.
 */
using UnityEngine;

public class ConsumeComponent : MonoBehaviour
{
    private Network_Player playerNetwork;

    /// <summary>
    /// Records whether this component last showed a prompt, so hiding happens once rather than on
    /// every frame.
    /// </summary>
    private bool showingText;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    private void Update()
    {
        if (CanvasHelper.ActiveMenu != 0 || PlayerItemManager.IsBusy || !playerNetwork.IsLocalPlayer)
        {
            if (showingText)
            {
                showingText = false;
                playerNetwork.canvas.displayTextManager.HideDisplayTexts();
            }
            return;
        }

        ItemInstance selectedHotbarItem = playerNetwork.Inventory.GetSelectedHotbarItem();
        if (selectedHotbarItem == null || selectedHotbarItem.Uses <= 0)
        {
            if (showingText)
            {
                showingText = false;
                playerNetwork.canvas.displayTextManager.HideDisplayTexts();
            }
            return;
        }

        FoodForm foodForm = selectedHotbarItem.baseItem.settings_consumeable.FoodForm;
        // A non-zero form that is neither Solid nor Fluid passes an empty term to GetTerm.
        if (foodForm != 0)
        {
            string text = string.Empty;
            if (foodForm == FoodForm.Solid)
            {
                text = "Game/Eat";
            }
            else if (foodForm == FoodForm.Fluid)
            {
                text = "Game/Drink";
            }

            // The key shown is the main key bound to the item's own use button.
            playerNetwork.canvas.displayTextManager.ShowText(Helper.GetTerm(text, false), MyInput.Keybinds[selectedHotbarItem.settings_usable.GetUseButtonName()].MainKey, 1, 0, false);
            showingText = true;
        }
    }

    public void OnUse()
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        ItemInstance selectedHotbarItem = playerNetwork.Inventory.GetSelectedHotbarItem();
        if (selectedHotbarItem == null || !selectedHotbarItem.Valid && selectedHotbarItem.baseItem.settings_consumeable.FoodType == FoodType.None)
        {
            return;
        }

        // Only items with uses left are consumed. The host calls Stats.Consume itself, while a
        // client only sends the message.
        if (selectedHotbarItem.Uses > 0)
        {
            Message_Consume message = new Message_Consume(Messages.Consume, playerNetwork, selectedHotbarItem.baseItem);
            if (Raft_Network.IsHost)
            {
                playerNetwork.Network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                playerNetwork.Stats.Consume(selectedHotbarItem.baseItem);
            }
            else
            {
                playerNetwork.SendP2P(message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
            // Runs on host and client alike, and the -1 lowers Uses by exactly one per
            // consumption.
            playerNetwork.Inventory.GetSelectedHotbarSlot().IncrementUses(-1, true);
        }
    }

    public void OnDeSelect()
    {
        if (playerNetwork != null)
        {
            playerNetwork.canvas.displayTextManager.HideDisplayTexts();
        }
        showingText = false;
    }
}
