/*
 * Shows the hover text only while the quest event's current object state index is in
 * displayQuestIndexes; otherwise it hides text it was showing. With an empty list, text never
 * shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaycastInteractable_DisplayText_QuestInteractable : RaycastInteractable_DisplayText {
    [SerializeField]
    private QuestEventBase questEventBase;

    [SerializeField]
    private List<int> displayQuestIndexes = new List<int>();

    protected override void OnIsRayed() {
        if (questEventBase != null && displayQuestIndexes.Contains(questEventBase.CurrentObjectStateIndex)) {
            base.OnIsRayed();
            return;
        }

        if (isDisplayingText) {
            HideDisplayText();
        }
    }
}
