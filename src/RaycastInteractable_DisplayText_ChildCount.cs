/*
 * Shows the hover text only while the assigned parent has exactly childCount children; otherwise
 * it hides the text if this component was showing it.
 */
using UnityEngine;

public class RaycastInteractable_DisplayText_ChildCount : RaycastInteractable_DisplayText {
    [SerializeField]
    private Transform parent;

    [SerializeField]
    private int childCount;

    protected override void OnIsRayed() {
        if (parent != null && parent.childCount == childCount) {
            base.OnIsRayed();
            return;
        }

        if (isDisplayingText) {
            HideDisplayText();
        }
    }
}
