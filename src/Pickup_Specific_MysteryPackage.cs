/*
 * May add one mystery box item on pickup. This needs the played-time gate (30 minutes by default)
 * to have passed and the loot asset to still hold unlearned loot.
 */
using UnityEngine;

public class Pickup_Specific_MysteryPackage : Pickup_Specific
{
    [SerializeField]
    private float requiredTimePlayed = 30f;
    [SerializeField]
    private float mysteryLootDropChance = 40f;

    [SerializeField]
    private Item_Base mysteryBoxItem;

    [SerializeField]
    private SO_MysteryPackageLoot mysteryLoot;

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

        if (!mysteryLoot.HasUnlearnedLoot())
        {
            return;
        }

        // An integer roll from 0 to 99. With the default of 40, rolls 0 through 39 pass, which is
        // 40 of the 100 outcomes.
        if (Random.Range(0, 100) < mysteryLootDropChance)
        {
            inventory.AddItem(mysteryBoxItem.UniqueName, 1);
        }
    }
}
