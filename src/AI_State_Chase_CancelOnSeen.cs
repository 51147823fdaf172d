/*
 * Chases a player only from behind, switching to seenState once the AI is in front of the target
 * or has no target.
 */
using UnityEngine;

public class AI_State_Chase_CancelOnSeen : AI_State_Chase
{
	public AI_State seenState;

	public override void UpdateState()
	{
		if (!IsInBackOfTarget())
		{
			stateMachine.ChangeState(seenState);
		}
		else
		{
			base.UpdateState();
		}
	}

	private bool IsInBackOfTarget()
	{
		if (target == null)
		{
			return false;
		}
		// A negative local z in the target's space means the AI is behind it.
		if (((Component)target).transform.InverseTransformPoint(((Component)stateMachine).transform.position).z < 0f)
		{
			return true;
		}
		return false;
	}
}
