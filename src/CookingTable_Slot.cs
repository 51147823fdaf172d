/*
 * Handles one ingredient slot on a cooking table. While the local player aims at it, it shows a
 * place or pick-up prompt and raises OnInsertItem or OnPickupItem on Interact. The slot's state
 * changes only through InsertItem, RemoveItem and ClearItem, which the event subscribers are left
 * to call. Initialize must run first with the owning CookingTable, which supplies the prompt
 * display and the local player; until then the ray callbacks return at once. A slot holds at most
 * one item, shown by toggling models on objectEnabler.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(RaycastInteractable))]
public class CookingTable_Slot : MonoBehaviour, IRaycastable
{
    [FMODUnity.EventRef][SerializeField] private string eventRef_plums = string.Empty;
    [FMODUnity.EventRef][SerializeField] private string eventRef_placeItem = string.Empty;
    /// <summary>
    /// Both events are invoked without a null check, so a subscriber must be attached before a
    /// player can press Interact on the slot.
    /// </summary>
    public Action<Network_Player, CookingTable_Slot, ItemInstance> OnInsertItem;
    public Action<Network_Player, CookingTable_Slot, ItemInstance> OnPickupItem;

    [SerializeField]
    private int index = 0;
    [SerializeField]
    private ItemObjectEnabler objectEnabler;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private float hideItemDelay;

    private ItemInstance currentItem;
    private CookingTable cookingPot;
    private bool initialized;
    public ItemInstance CurrentItem { get => currentItem; }
    public bool HasItem { get => CurrentItem != null; }
    public int Index { get => index; }

    public void Initialize(CookingTable cookingPot)
    {
        initialized = true;
        this.cookingPot = cookingPot;
    }

    private void HandlePickup()
    {
        // itemX is assigned before the term is fetched, so the prompt can carry the item's name.
        LocalizationParameters.itemX = currentItem.settings_Inventory.DisplayName;
        cookingPot.displayText.ShowText(Helper.GetTerm("Game/PickUpX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);

        if (MyInput.GetButtonDown("Interact"))
        {
            cookingPot.displayText.HideDisplayTexts();
            OnPickupItem(cookingPot.localPlayer, this, currentItem);
        }
    }

    private void HandleInsertion()
    {
        ItemInstance selectedItem = cookingPot.localPlayer.Inventory.GetSelectedHotbarItem();

        // With nothing selected, or an invalid selection, no prompt is shown at all.
        if (selectedItem == null || !selectedItem.Valid)
        {
            return;
        }

        if (objectEnabler.DoesAcceptItem(selectedItem.baseItem))
        {
            LocalizationParameters.itemX = selectedItem.baseItem.settings_Inventory.DisplayName;
            cookingPot.displayText.ShowText(Helper.GetTerm("Game/PlaceItemX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);

            if (MyInput.GetButtonDown("Interact"))
            {
                OnInsertItem(cookingPot.localPlayer, this, selectedItem);
            }
        }
        else if(selectedItem.baseItem.settings_consumeable.FoodType == FoodType.Food)
        {
            // Only food the slot's models reject gets this notice, which has no key binding; other
            // rejected items show nothing.
            cookingPot.displayText.ShowText(Helper.GetTerm("Game/CookingToBig", false), 0, true, 0);
        }


    }
    public void Animation_HitWater()
    {
        if (!string.IsNullOrEmpty(eventRef_plums))
            FMODUnity.RuntimeManager.PlayOneShot(eventRef_plums,transform.position);
    }

    public void InsertItem(Network_Player player, ItemInstance itemInstance)
    {

        // The clone's amount is forced to 1, so the slot holds one unit whatever the stack size,
        // and the caller's instance stays untouched for the inventory removal below.
        currentItem = itemInstance.Clone();
        currentItem.Amount = 1;
        objectEnabler.ActivateModel(currentItem.baseItem);

        
        if (!string.IsNullOrEmpty(eventRef_placeItem))
            FMODUnity.RuntimeManager.PlayOneShot(eventRef_placeItem, transform.position);
        

        // Clients of other players only show the model here; the inventory removal, prompt hiding
        // and animation run only on the inserting player's own machine.
        if (player != null && player.IsLocalPlayer)
        {
            // Important for us that we remove it from the players inventory instead of ours, in case someone modified their amount and was too quick for us
            player.Inventory.RemoveItemUses(itemInstance.UniqueName, itemInstance.Uses, false);

            cookingPot.displayText.HideDisplayTexts();

            // Play 'I dumped my item in a cooking pot' animation
            player.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, false);
        }
    }

    /// <summary>
    /// Only the local player gets the item back, and only if the slot held one; ClearItem runs for
    /// every caller, so all clients hide the model.
    /// </summary>
    public void RemoveItem(Network_Player player)
    {
        if (player != null && player.IsLocalPlayer)
        {
            if (HasItem)
            {
                player.Inventory.AddItem(currentItem, true);
            }

            player.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
        }

        ClearItem();
    }

    public void ClearItem()
    {
        currentItem = null;
        objectEnabler.DeActivateAllModels();
    }

    /// <summary>
    /// The trigger name is built from Index, so index 2 fires "StartCooking_2". Clearing waits
    /// hideItemDelay seconds so the model stays visible during the animation.
    /// </summary>
    public void ThrowItemIntoPotAnimation()
    {
        if (anim != null)
        {
            anim.SetTrigger($"StartCooking_{Index}");
        }

        // Invoke looks the method up by its name string, so ClearItem must keep that name.
        Invoke("ClearItem", hideItemDelay);
    }

    public void OnIsRayed()
    {
        if (!initialized)
        {
            return;
        }

        // An open menu, a busy item manager or being out of use range hides the prompt and blocks
        // interaction.
        if (CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            cookingPot.displayText.HideDisplayTexts();
            return;
        }

        if (HasItem)
        {
            HandlePickup();
        }
        else
        {
            HandleInsertion();
        }
    }
    public void OnRayEnter() { }
    public void OnRayExit()
    {
        if (!initialized)
        {
            return;
        }

        if (cookingPot.displayText != null)
        {
            cookingPot.displayText.HideDisplayTexts();
        }
    }
}
