/*
 * Mirrors charging onto the "HookThrow" animator bool, after running the base behavior. It is set
 * true when charging starts and false on release or deselect.
 */
using UnityEngine;

public class ThrowableComponent_Hand : ThrowableComponent
{
	protected override void CallStartChargeEvent()
	{
		base.CallStartChargeEvent();
        playerNetwork.Animator.anim.SetBool("HookThrow", true);
    }

	protected override void ReleaseButton()
	{
		base.ReleaseButton();
        playerNetwork.Animator.anim.SetBool("HookThrow", false);
    }

    public override void OnDeSelect()
    {
        base.OnDeSelect();
        playerNetwork.Animator.anim.SetBool("HookThrow", false);
    }
}
