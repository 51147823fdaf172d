/*
 * Hover prompt for the motor wheel's power button that swaps in the turn-off localization term
 * whenever the linked wheel's engine switch is on.
 */
using UnityEngine;

public class InteractionMotorWheelPowerButton : BlockButton
{
	[SerializeField]
	private string localizationTermMotorWheelTurnOff = "Game/MotorWheel/TurnOff";

	public MotorWheel motorWheel;

	protected override void ShowOnHoverText(string p_localizationTerm, string p_keybindName)
	{
		if (motorWheel.engineSwitchOn)
		{
			p_localizationTerm = localizationTermMotorWheelTurnOff;
		}
		base.ShowOnHoverText(p_localizationTerm, p_keybindName);
	}
}
