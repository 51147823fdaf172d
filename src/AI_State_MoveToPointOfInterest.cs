/*
 * Sends the AI by NavMesh movement to an object of interest of the configured type, looked up once
 * per entry through ObjectManager. Each update moves on to nextState when there is no object, when
 * it is farther than maxDistanceValidPoint, when it is inactive, or when the model is within
 * distanceToReachPoint. The movement type in use on entry is restored on exit.
 */
using UnityEngine;

public class AI_State_MoveToPointOfInterest : AI_State
{
	public override void EnterState()
	{
		base.EnterState();
		this.targetPoint = this.FindObjectOfInterest(this.interestType);
		// Saved before switching, so ExitState can put back whatever movement type the previous
		// state used.
		this.enterMovementType = this.stateMachine.movement.MovementType;
		this.stateMachine.movement.SetMovementType(this.movementType);
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (this.targetPoint != null)
		{
			if (Vector3.Distance(this.targetPoint.position, this.stateMachine.transform.position) > this.maxDistanceValidPoint)
			{
				this.stateMachine.ChangeState(this.nextState);
				return;
			}
			if (!this.targetPoint.gameObject.activeInHierarchy || Vector3.Distance(this.stateMachine.movement.model.position, this.targetPoint.position) <= this.distanceToReachPoint)
			{
				this.stateMachine.ChangeState(this.nextState);
				return;
			}
			this.stateMachine.movement.MoveLook_Navmesh(this.targetPoint.position, this.movementSpeed);
			return;
		}
		else
		{
			this.stateMachine.ChangeState(this.nextState);
		}
	}

	public override void ExitState()
	{
		base.ExitState();
		this.stateMachine.movement.SetMovementType(this.enterMovementType);
	}

	private Transform FindObjectOfInterest(ObjectOfInterestType type)
	{
		return ObjectManager.GetObjectOfInterest(type);
	}

	[SerializeField]
	private ObjectOfInterestType interestType;

	public MovementType movementType;

	public float movementSpeed;

	public float distanceToReachPoint = 2f;

	public AI_State nextState;

	public float maxDistanceValidPoint = 1000f;

	private Transform targetPoint;

	private MovementType enterMovementType;
}
