/*
 * Gives one recipe item from a randomly chosen dropper, rerolling to avoid items the player
 * already holds.
 */
using UnityEngine;

public class Pickup_Specific_CookingTableRecipe : Pickup_Specific
{
    [SerializeField]
    private RandomDropper[] droppers;

    public override void PickupSpecific(PlayerInventory inventory)
    {
        base.PickupSpecific(inventory);

        if (droppers != null)
        {
            // Integer Random.Range excludes the upper bound, so the index runs from 0 to Length-1.
            // With an empty array it returns 0, and the bounds check below skips it.
            int dropIndex = Random.Range(0, this.droppers.Length);

            if (dropIndex >= 0 && dropIndex < this.droppers.Length)
            {
                RandomDropper dropper = this.droppers[dropIndex];
                TryAddingRecipeLoot(dropper, inventory);
            }
        }
    }

    void TryAddingRecipeLoot(RandomDropper dropper, PlayerInventory inventory)
    {
        if (dropper == null || inventory == null)
        {
            return;
        }

        Item_Base droppedItem = dropper.GetRandomItem();

        if (droppedItem == null)
        {
            return;
        }

        // Try and get a valid item. Fail gracefully if we can't.
        int tries = 20;
        // Rerolls while the item is null or already in the inventory. After at most 20 candidates
        // it gives up and adds nothing.
        while (droppedItem == null || inventory.GetItemCount(droppedItem) > 0)
        {
            droppedItem = dropper.GetRandomItem();
   
            // Is the player just sitting around for loots? :C
            tries--;
            if (tries <= 0)
            {
                return;
            }
        }

        inventory.AddItem(droppedItem.UniqueName);
    }
}
