/*
 * Moves to an InterestPoint passed in through OnStateChange and, on arrival, passes that same
 * interest on to reachPointState. The host moves to failState on the next update when no usable
 * point was given.
 */
using UnityEngine;

public class AI_State_MoveToInterest : AI_State_MoveToPoint
{
	public override void OnStateChange<T>(params T[] parameters)
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		this.hasValidPoint = false;
		if (parameters.Length != 0)
		{
			// The first parameter must be an InterestPoint; the cast through object throws for any
			// other type.
			this.interest = (InterestPoint)((object)parameters[0]);
			if (this.interest != null)
			{
				this.targetPoint = this.interest.GetPoint();
				this.hasValidPoint = true;
				return;
			}
		}
		else
		{
			this.hasValidPoint = false;
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (Raft_Network.IsHost && !this.hasValidPoint)
		{
			this.stateMachine.ChangeState(this.failState);
		}
	}

	protected override void ReachedPoint()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		this.stateMachine.ChangeState<InterestPoint>(this.reachPointState, new InterestPoint[]
		{
			this.interest
		});
	}

	protected InterestPoint interest;

	public AI_State failState;

	private bool hasValidPoint;
}
