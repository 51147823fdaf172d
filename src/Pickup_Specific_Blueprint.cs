/*
 * On pickup, may add one blueprint rolled from blueprintDropper. This happens only after the
 * played-time gate passes, and only when the roll gives an item the research table has not already
 * researched.
 */
using UnityEngine;

public class Pickup_Specific_Blueprint : Pickup_Specific
{
    /// <summary>
    /// Measured in minutes, since the check multiplies it by 60: a value of 5 means TimePlayed must
    /// reach 300. Zero or less turns the gate off.
    /// </summary>
    [SerializeField]
    private float requiredTimePlayed;
    [SerializeField]
    private RandomDropper blueprintDropper;

    public override void PickupSpecific(PlayerInventory inventory)
    {
        base.PickupSpecific(inventory);
        if (inventory == null)
        {
            return;
        }

        // Reject if it's the early game
        if (requiredTimePlayed > 0f && GameManager.TimePlayed < (requiredTimePlayed * 60f))
        {
            return;
        }

        Item_Base droppedItem = blueprintDropper.GetRandomItem();
        if (droppedItem == null)
        {
            return;
        }

        Inventory_ResearchTable researchTable = ComponentManager<Inventory_ResearchTable>.Value;
        if (researchTable != null && researchTable.HasBeenResearched(droppedItem))
        {
            return;
        }

        inventory.AddItem(droppedItem.UniqueName, 1);
    }
}
