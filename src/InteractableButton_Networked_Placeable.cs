/*
 * A networked button that hides its hover prompt while the Placeable_Interactable among its
 * children, including inactive ones, is on cooldown; the cooldown does not block presses.
 */
using UnityEngine;

public class InteractableButton_Networked_Placeable : InteractableButton_Networked
{
    private Placeable_Interactable placeableInteractable;

    protected override void Start()
    {
        base.Start();
        placeableInteractable = GetComponentInChildren<Placeable_Interactable>(true);
    }

    protected override void ShowOnHoverText(string p_localizationTerm, string p_keybindName)
    {
        if (placeableInteractable.IsOnCooldown)
        {
            displayTextManager.HideDisplayTexts();
            return;
        }

        base.ShowOnHoverText(p_localizationTerm, p_keybindName);
    }
}
