/*
 * A base component that hooks into one quest on Start. If the quest is already complete, it calls
 * OnQuestRestore right away, and it subscribes OnQuestComplete for when the tracker finishes the
 * quest.
 */
using System;
using UnityEngine;
public class QuestListener : MonoBehaviour
{
    protected virtual void OnQuestRestore()
    {  
    }
    protected virtual void OnQuestComplete()
    {
    }
    public void Start()
    {
        Quest questByType = QuestProgressTracker.GetQuestByType(this.triggeredQuest);
        if (questByType == null)
        {
            // When the tracker has no quest of this type, nothing is subscribed and neither hook
            // ever runs.
            return;
        }
        if (questByType.isQuestComplete)
        {
            this.OnQuestRestore();
        }
        // A quest already complete at Start gets the restore call. FinishQuest raises this event
        // only on a new completion.
        questByType.OnQuestComplete += new Action(this.OnQuestComplete);
    }
    public QuestType triggeredQuest = QuestType.None;
}
