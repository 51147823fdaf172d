/*
 * Block button whose hover prompt names a configured pickup item, and which shows nothing when no
 * item is set.
 */
using UnityEngine;

public class BlockButton_PickupItemText : BlockButton
{
    [SerializeField]
    private Item_Base pickupItem;

    private void OnValidate()
    {
        if (pickupItem != null)
        {
            // Setting a pickup item in the editor switches the inherited term to the pick-up term,
            // which the prompt below reads from this field.
            localizationTerm = "Game/PickUpX";
        }
    }

    public Item_Base GetPickupItem() { return pickupItem; }

    protected override void ShowOnHoverText(string p_localizationTerm, string p_keybindName)
    {
        if (pickupItem == null)
            return;

        // GetTerm fills in the item name from this shared parameter, so it has to be set first.
        LocalizationParameters.itemX = pickupItem.settings_Inventory.DisplayName;
        displayTextManager.ShowText(Helper.GetTerm(localizationTerm), MyInput.Keybinds[p_keybindName].MainKey, 0);
    }
}
