/*
 * Network message that carries quest item types with amounts or totals between host and clients
 * when counts change.
 */
using Steamworks;
using System;
using UnityEngine;


[Serializable]
public class Message_Quest_ModifyItemCount : Message_NetworkBehaviour_ID
{
    public RGD_QuestItem[] rgdQuestItems;

    public Message_Quest_ModifyItemCount(Messages type, MonoBehaviour_Network behaviour, uint objectIndex, params QuestItem[] questItems) : base(type, behaviour, objectIndex)
    {
        // When this check fails, rgdQuestItems stays null.
        if (questItems.ContainsItems())
        {
            rgdQuestItems = new RGD_QuestItem[questItems.Length];
            for (int i = 0; i < questItems.Length; i++)
            {
                rgdQuestItems[i] = new RGD_QuestItem(questItems[i]);
            }
        }
    }
}
