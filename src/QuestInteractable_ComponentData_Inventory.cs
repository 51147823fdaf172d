/*
 * Hands out rewards when an interaction finishes. Quest items are granted only on the host,
 * through the QuestItemManager's networked add. If no manager exists, an error is logged that
 * lists the items. Regular items go into the passed player's inventory.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestInteractable_ComponentData_Inventory : QuestInteractable_ComponentData
{
    public QuestItem[] questItemYield;
    public Cost[] itemYield;
    public bool giveToAllPlayers;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull)
    {
        base.OnFinishedInteraction(player, atStart, successfull);

        if (Raft_Network.IsHost && questItemYield.ContainsItems())
        {
            QuestItemManager questItemManager = ComponentManager<QuestItemManager>.Value;
            if (questItemManager != null)
            {
                questItemManager.AddQuestItemsNetworked(true, questItemYield);
            }
            else
            {
                string debugString = string.Empty;
                //debug info for the missing object
                for (int i = 0; i < questItemYield.Length; i++)
                {
                    if (questItemYield[i] != null)
                    {
                        debugString += questItemYield[i].ToString() + ", ";
                    }
                    
                }

                Debug.LogError("Could not find questitemmanager in QuestInteractable_ComponentData_Inventory.cs when trying to give items: " + debugString);
            }
        }

        if (itemYield.ContainsItems() && player != null)
        {
            // Items are added only when the passed player is the local one, unless
            // giveToAllPlayers is set; a null player gets none.
            if (player.IsLocalPlayer || this.giveToAllPlayers)
            {
                foreach (Cost cost in itemYield)
                {
                    // Each Cost adds its amount of the item found by its unique name.
                    player.Inventory.AddItem(cost.item.UniqueName, cost.amount);
                }
            }
        }
    }
}
