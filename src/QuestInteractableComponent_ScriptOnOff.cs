/*
 * Quest interactable component data that, when an interaction finishes, sets each listed script's
 * enabled flag to onInteractState and skips unassigned or destroyed entries.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestInteractable_ComponentData_ScriptOnOff : QuestInteractable_ComponentData {
    /// <summary>
    /// The value written to every non-null script: true switches them on and false switches them
    /// off.
    /// </summary>
    public bool onInteractState = true;
    public MonoBehaviour[] scripts;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull) {
        base.OnFinishedInteraction(player, atStart, successfull);

        if (scripts.ContainsItems()) {
            foreach (MonoBehaviour item in scripts) {
                if (item != null) {
                    item.enabled = onInteractState;
                }
            }
        }
    }
}

public class QuestInteractableComponent_ScriptOnOff : QuestInteractableComponentBase<QuestInteractable_ComponentData_ScriptOnOff> {
}
