/*
 * Hat that, unless the hazmat suit is on, sets the character's hair to its own style when shown
 * and back to Full when hidden.
 */
using UnityEngine;
using static Helper;

public class Equipment_Hat : Equipment_Model
{
	[SerializeField]
	HairStyle hairStyle;

	public override void SetModelState(bool state)
	{
		base.SetModelState(state);
		if (playerNetwork.HazmatSuit.Equipped == true)
		{
			return;
		}

		if (state == false)
		{
			playerNetwork.currentModel.ActivateHairStyle(HairStyle.Full, true);
		}
		else
		{
			playerNetwork.currentModel.ActivateHairStyle(hairStyle, true);
		}
	}
}
