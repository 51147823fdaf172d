/*
 * Network message that carries a snapshot of quest item types and counts as RGD_QuestItem records.
 * On receipt, RestoreQuestItems writes each record's count into the quest item manager without
 * raising notifications.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_Quest_Create : Message_NetworkBehaviour_ID
{
    public RGD_QuestItem[] rgd_QuestItems;
    public Message_Quest_Create(Messages type, MonoBehaviour_Network behaviour, uint objectIndex, QuestItem[] QuestItems) : base(type, behaviour, objectIndex)
    {
        rgd_QuestItems = new RGD_QuestItem[QuestItems.Length];
        for (int i = 0; i < QuestItems.Length; i++)
        {
            rgd_QuestItems[i] = new RGD_QuestItem(QuestItems[i]);
        }
    }

    public void RestoreQuestItems()
    {
        // An empty snapshot leaves every count unchanged.
        if (!rgd_QuestItems.ContainsItems())
        {
            return;
        }

        for (int i = 0; i < rgd_QuestItems.Length; i++)
        {
            rgd_QuestItems[i].LandmarkQuestItem();
        }
    }
}
