/*
 * Shows or hides the fluid in the player's hand on selection, depending on the selected item.
 * Start disables the component, so the base easing in Update does not run and only OnSelect
 * changes visibility. The fluid is shown for a food type with uses left and hidden otherwise.
 */
using UnityEngine;

public class FluidComponent_Hand : FluidComponent
{
    private PlayerInventory inventory;

    protected override void Start()
    {
        base.Start();
        inventory = ComponentManager<PlayerInventory>.Value;
        enabled = false;
    }

    public void OnSelect()
    {
        if (inventory == null)
        {
            inventory = ComponentManager<PlayerInventory>.Value;
        }

        if (!inventory.hotbar.playerNetwork.IsLocalPlayer)
        {
            return;
        }

        ItemInstance selectedHotbarItem = inventory.GetSelectedHotbarItem();
        if (selectedHotbarItem == null)
        {
            return;
        }

        if (selectedHotbarItem.settings_consumeable.FoodType == FoodType.None)
        {
            HideFluid(instantly: true);
        }
        else if (selectedHotbarItem.Uses > 0)
        {
            ShowFluid();
        }
        else
        {
            HideFluid(instantly: true);
        }
    }
}
