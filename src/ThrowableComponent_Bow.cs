/*
 * The bow: a charge-and-release throwable that fires arrows. Charging draws the bow's string
 * (its own animator's "Charging" flag); releasing or putting the bow away lets it go.
 */
using UnityEngine;

public class ThrowableComponent_Bow : ThrowableComponent
{
	[SerializeField]
	private Animator bowAnimator;

	protected override void CallStartChargeEvent()
	{
		base.CallStartChargeEvent();
		SetCharging(true);
	}

	protected override void ReleaseButton()
	{
		base.ReleaseButton();
		SetCharging(false);
	}

	public override void OnDeSelect()
	{
		base.OnDeSelect();
		SetCharging(false);
	}

	private void SetCharging(bool charging)
	{
		if (bowAnimator != null)
		{
			bowAnimator.SetBool("Charging", charging);
		}
	}
}
