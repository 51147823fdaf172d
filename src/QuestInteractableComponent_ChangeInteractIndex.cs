/*
 * After each matching entry runs, sets its newInteractIndex on the entry's target event. When no
 * target is set, the index goes to this component's own event.
 */
using UnityEngine;

public class QuestInteractableComponent_ChangeInteractIndex : QuestInteractableComponentBase<QuestInteractable_ComponentData_ChangeInteractIndex>
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void FinishInteractionWithData(QuestInteractable_ComponentData_ChangeInteractIndex data, Network_Player player, bool atStart, bool successfull)
    {
        base.FinishInteractionWithData(data, player, atStart, successfull);

        if (data.target != null)
        {
            data.target.SetNewObjectStateIndex(data.newInteractIndex);
        }
        else
        {
            interactable.SetNewObjectStateIndex(data.newInteractIndex);
        }
    }
}
