/*
 * A tank button that shows a prompt only when the hand item is an accepted output. When the tank
 * does not hold enough, it shows a separate term instead of the press prompt and refuses presses.
 */
using UnityEngine;

public class InteractableButton_Tank : InteractableButton
{
    [SerializeField] private string tankDoesntHaveEnoughWaterLocTerm = string.Empty;
    public Tank tank;

    protected override void ShowOnHoverText(string p_localizationTerm, string p_keybindName)
    {
        if (!tank.PlayerHandItemIsAcceptedOutput())
            return;

        if (tank.HasEnoughFuelComparedToHandItem())
        {
            base.ShowOnHoverText(p_localizationTerm, p_keybindName);
        }
        else
        {
            // Falls back to the raw term when it has no translation.
            string _localizedText = Helper.GetTerm(tankDoesntHaveEnoughWaterLocTerm, false);
            if (_localizedText.IsNullOrEmpty())
                _localizedText = tankDoesntHaveEnoughWaterLocTerm;

            displayTextManager.ShowText(_localizedText);
        }
    }

    protected override bool CanButtonBePressed()
    {
        return tank.HasEnoughFuelComparedToHandItem() && base.CanButtonBePressed();
    }
}
