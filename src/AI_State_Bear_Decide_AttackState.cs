/*
 * Picks the bear's next attack when this decide state is entered. It first refreshes the bear
 * state machine's target to the closest player. It then sends the bear into jumpAttack only when
 * the target's predicted position is far enough away and the target is moving fast enough
 * horizontally; otherwise it sends the bear into randomizeAttackState.
 */
using UnityEngine;
using UnityEngine.AI;

public class AI_State_Bear_Decide_AttackState : AI_State_DecideState
{
	public AI_State jumpAttack;
	public AI_State randomizeAttackState;

	public float targetMovementDeltaTriggerValue = 0.3f;
	[SerializeField]
	private MovementDeltaTracker deltaTracker;

	private AI_StateMachine_Bear bearStateMachine;

	public float minimumApporximatedJumpDistance = 2f;

	protected override void Start()
	{
		base.Start();
		this.bearStateMachine = (this.stateMachine as AI_StateMachine_Bear);
	}

	public override void EnterState()
	{
		base.EnterState();

		Network_Player potentialClosestPlayer = Helper.ClosestPlayerToPoint(bearStateMachine.transform.position);
		// A null lookup keeps the previous target instead of clearing it.
		if ((potentialClosestPlayer != null && potentialClosestPlayer != bearStateMachine.closestTargetPlayer) ||
			(potentialClosestPlayer != null && bearStateMachine.closestTargetPlayer == null))
		{
			bearStateMachine.closestTargetPlayer = potentialClosestPlayer;
		}

		DecideState();
	}

	public override void DecideState()
	{
		base.DecideState();

		Network_Player target = bearStateMachine.closestTargetPlayer;
		Vector3 movementDelta = target.MovementDeltaTracker.GetAverageDeltaVector();
		movementDelta.y = 0f;

		Vector3 approximatePosition = target.MovementDeltaTracker.GetApproximateTrackedTransformPositionWithDeltaMovement(3f);
		if (Vector3.Distance(deltaTracker.trackedTransform.position, approximatePosition) >= minimumApporximatedJumpDistance)
		{
			// Compares the squared length, so the default 0.3 means a horizontal delta length of
			// about 0.55.
			if (movementDelta.sqrMagnitude >= targetMovementDeltaTriggerValue)
			{
				bearStateMachine.ChangeState(jumpAttack);
				return;
			}
		}
		bearStateMachine.ChangeState(randomizeAttackState);
	}
}
