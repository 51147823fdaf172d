/*
 * Lifts an entity straight up by liftHeight at liftSpeed, on the host. It then switches to
 * nextState on arrival.
 */
using UnityEngine;

public class AI_State_Lift : AI_State
{
	[SerializeField] private float liftHeight = 3f;
	[SerializeField] private float liftSpeed = 5f;
	[SerializeField] private AI_State nextState;
	[SerializeField] protected AI_Movement movement;

	private Vector3 targetPoint = Vector3.zero;

	public override void EnterState()
	{
		base.EnterState();
		if (Raft_Network.IsHost)
		{
			// The target is taken from this component's own transform at entry, not from the state
			// machine's transform.
			targetPoint = base.transform.position + (Vector3.up * this.liftHeight);
			movement.SetMovementSpeed(liftSpeed, true);
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();

		if (Raft_Network.IsHost)
		{
			// Each update moves toward the fixed target. Once within 0.2 units, the state hands
			// over, so clients never advance it here.
			movement.Move_Translate(stateMachine.transform, targetPoint, movement.MovementSpeed);

			if (Vector3.Distance(stateMachine.transform.position, targetPoint) < 0.2f)
			{
				stateMachine.ChangeState(nextState);
			}
		}
	}
}
