/*
 * Sets every listed GameObject active or inactive, according to onState. This happens both when
 * the quest was already complete at Start and when it completes later.
 */
using UnityEngine;
public class QuestListener_OnOff : QuestListener
{
    protected override void OnQuestRestore()
    {
        base.OnQuestRestore();
        this.SetObjStates();
    }
    protected override void OnQuestComplete()
    {
        base.OnQuestComplete();
        this.SetObjStates();
    }
    public void SetObjStates()
    {
        // A null or empty array is ignored, and each element is set through SetActiveSafe.
        if (this.objs == null || this.objs.Length == 0)
        {
            return;
        }
        for (int i = 0; i < this.objs.Length; i++)
        {
            this.objs[i].SetActiveSafe(this.onState);
        }
    }
    public bool onState;
    public GameObject[] objs;
}
