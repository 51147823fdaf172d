/*
 * Waits a random duration drawn from waitInterval with movement turned off, then on the host
 * changes to nextState once. normalizedTime runs from 0 to 1 for subclasses.
 */
using UnityEngine;

public class AI_State_Wait : AI_State
{
	[SerializeField] private Interval_Float waitInterval;
	[SerializeField] protected AI_State nextState;

	protected float timeToWait;
	protected float startWaitTime;
	protected float normalizedTime;
	private bool timerReached;

	public override void EnterState()
	{
		base.EnterState();

		this.timeToWait = this.waitInterval.GetRandomValue();
		this.startWaitTime = this.timeToWait;
		this.stateMachine.movement.SetMovementType(MovementType.None);
		timerReached = false;
	}

	public override void UpdateState()
	{
		base.UpdateState();

        if (!Raft_Network.IsHost)
        {
            return;
        }
        // With no next state the countdown never runs and the AI waits indefinitely.
        if (this.nextState == null)
        {
            return;
        }

        this.timeToWait -= Time.deltaTime;
		// For example, a 4 second wait with 3 seconds left gives 1 - 3 / 4 = 0.25.
		this.normalizedTime = Mathf.Clamp01(1f - this.timeToWait / this.startWaitTime);

		// timerReached makes the transition fire once even though timeToWait keeps dropping below
		// zero.
		if (this.timeToWait <= 0 && !timerReached)
		{
			timerReached = true;
			OnWaitTimerReached();
		}
	}

	protected virtual void OnWaitTimerReached()
	{
		this.stateMachine.ChangeState(this.nextState);
	}
}
