/*
 * Walks the AI to targetPoint, set directly or by the first OnStateChange parameter, and calls
 * ReachedPoint once within reachPointDistance. MoveToPoint returns true when the state machine is
 * already in range. For NavMesh movement it passes on the result of MoveLook_Navmesh; the other
 * types return false. ReachedPoint is virtual, so subclasses can pick what follows arrival.
 */
using UnityEngine;

public class AI_State_MoveToPoint : AI_State
{
	public override void OnStateChange<T>(params T[] parameters)
	{
		base.OnStateChange<T>(parameters);
		if (parameters.Length != 0)
		{
			this.targetPoint = (Vector3)((object)parameters[0]);
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		this.stateMachine.movement.SetMovementType(this.movementType);
	}

	public override void UpdateState()
	{
		base.UpdateState();
		// Arrival needs both MoveToPoint's result and the model's distance below
		// reachPointDistance. MoveToPoint measures from the state machine transform, so both
		// positions must be close to the point.
		if (Raft_Network.IsHost && this.MoveToPoint(this.targetPoint) && Vector3.Distance(this.stateMachine.movement.model.transform.position, this.targetPoint) < this.reachPointDistance)
		{
			this.ReachedPoint();
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (Application.isPlaying)
		{
			Gizmos.DrawLine(this.stateMachine.movement.model.position, this.targetPoint);
			Gizmos.DrawSphere(this.targetPoint, 0.05f);
		}
	}

	protected virtual bool MoveToPoint(Vector3 targetPoint)
	{
		if (Vector3.Distance(this.stateMachine.transform.position, targetPoint) > this.reachPointDistance)
		{
			switch (this.movementType)
			{
			case MovementType.Translate:
			case MovementType.CharacterController:
			case MovementType.Rigidbody_LookObstruction:
				Debug.Log("AI_State_MoveToPoint: Movement code for " + this.movementType.ToString() + " is not coded yet", base.gameObject);
				break;
			case MovementType.NavmeshAgent:
				return this.stateMachine.movement.MoveLook_Navmesh(targetPoint, this.movementSpeed);
			}
			return false;
		}
		return true;
	}

	protected virtual void ReachedPoint()
	{
		this.stateMachine.ChangeState(this.reachPointState);
	}

	[SerializeField]
	private float movementSpeed = 1f;

	[SerializeField]
	private float reachPointDistance = 1f;

	[HideInInspector]
	public Vector3 targetPoint;

	[SerializeField]
	protected AI_State reachPointState;

	[SerializeField]
	private MovementType movementType;
}
