/*
 * Shows a localized text while an object is rayed and hides it on ray exit. The DisplayTextManager
 * is fetched on the first ray enter of any instance and cached in a static field, so OnIsRayed
 * does nothing until some OnRayEnter has run. isDisplayingText lets subclasses hide the text only
 * when it is up.
 */
using UnityEngine;

public class RaycastInteractable_DisplayText : RaycastInteractable, IRaycastable {
    [SerializeField]
    public string localizationTerm = string.Empty;

    private static DisplayTextManager displayTextManager;

    protected bool isDisplayingText;

    /// <summary>
    /// The explicit interface members forward to the protected virtual methods so that subclasses
    /// can override the behaviour.
    /// </summary>
    void IRaycastable.OnIsRayed() {
        OnIsRayed();
    }

    void IRaycastable.OnRayEnter() {
        OnRayEnter();
    }

    void IRaycastable.OnRayExit() {
        OnRayExit();
    }

    private void OnInspectorGUILocalizationTerm() {
        GUILayout.Label("Term: " + Helper.GetTerm(localizationTerm));
    }

    protected virtual void OnIsRayed() {
        if (displayTextManager != null) {
            displayTextManager.ShowText(Helper.GetTerm(localizationTerm));
            isDisplayingText = true;
        }
    }

    protected virtual void OnRayEnter() {
        if (displayTextManager == null) {
            displayTextManager = ComponentManager<DisplayTextManager>.Value;
        }
    }

    protected virtual void OnRayExit() {
        HideDisplayText();
    }

    protected void HideDisplayText() {
        if (displayTextManager != null) {
            displayTextManager.HideDisplayTexts();
            isDisplayingText = false;
        }
    }
}
