/*
 * Pickup that yields quest items. In the editor, OnValidate copies the first yield item's display
 * term into pickupTerm, and ContainsQuestItemInYield reports whether any non-null yield entry has
 * a given quest item type.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.Serialization;
public class QuestItemPickup : PickupItem
{
    public QuestItem[] questYield;

    private void OnValidate()
    {
        if(questYield.ContainsItems())
        {
            // Only the first entry decides the term; its SOQuestItem must be assigned.
            if (questYield[0] != null)
            {
                string displayTerm = questYield[0].SOQuestItem.DisplayTerm;
                if (this.pickupTerm != displayTerm)
                {
                    this.pickupTerm = displayTerm;
                }
            }
        }
    }

    public bool ContainsQuestItemInYield(QuestItemType questItemType)
    {
        foreach(QuestItem questItem in questYield)
        {
            if(questItem != null && questItem.SOQuestItem.questItemType == questItemType)
            {
                return true;
            }
        }

        return false;
    }
}
