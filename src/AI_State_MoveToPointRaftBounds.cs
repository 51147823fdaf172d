/*
 * Moves the AI toward a point placed relative to the shared RaftBounds component and switches to
 * nextState once within reachPointDistance. The point is rebuilt every host frame, so it follows
 * the bounds as they move. xOffset and zOffset scale the half width and half length, and yOffset
 * is added straight up.
 */
using System;
using UnityEngine;

public class AI_State_MoveToPointRaftBounds : AI_State
{
	public override void UpdateState()
	{
		base.UpdateState();
		if (Raft_Network.IsHost)
		{
			this.MoveTowardsPoint();
			if (this.nextState != null && Vector3.Distance(this.stateMachine.transform.position, this.targetPoint) < this.reachPointDistance)
			{
				this.stateMachine.ChangeState(this.nextState);
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (Application.isPlaying && this.active)
		{
			Gizmos.DrawLine(base.transform.position, this.targetPoint);
			Gizmos.DrawSphere(this.targetPoint, 0.2f);
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		this.stateMachine.movement.SetMovementType(this.movementType);
	}

	public override void ExitState()
	{
		base.ExitState();
		this.stateMachine.movement.SetMovementType(MovementType.None);
	}

	private void MoveTowardsPoint()
	{
		// The bounds reference is static, shared by all instances and fetched lazily; until one
		// exists, the AI does not move.
		if (AI_State_MoveToPointRaftBounds.bounds == null)
		{
			AI_State_MoveToPointRaftBounds.bounds = ComponentManager<RaftBounds>.Value;
		}
		if (AI_State_MoveToPointRaftBounds.bounds == null)
		{
			return;
		}
		// For example, xOffset 1, zOffset -0.5 and yOffset 0 give the centre plus the full half
		// width along RightDir, minus a quarter of the length along ForwardDir. That is the right
		// edge, halfway between the centre and the back edge.
		this.targetPoint = AI_State_MoveToPointRaftBounds.bounds.Center + AI_State_MoveToPointRaftBounds.bounds.RightDir * AI_State_MoveToPointRaftBounds.bounds.HalfWidth * this.xOffset + AI_State_MoveToPointRaftBounds.bounds.ForwardDir * AI_State_MoveToPointRaftBounds.bounds.HalfLength * this.zOffset + Vector3.up * this.yOffset;
		this.stateMachine.movement.ChangeMovementSpeedTowards(this.targetMovementSpeed, 5f);
		if (this.movementType == MovementType.Translate_Simple)
		{
			this.stateMachine.movement.MoveLook_Translate(this.stateMachine.transform, this.targetPoint, this.stateMachine.movement.MovementSpeed, this.stateMachine.movement.RotationSpeed);
		}
	}

	private static RaftBounds bounds;

	[SerializeField]
	private MovementType movementType;

	[SerializeField]
	private AI_State nextState;

	[SerializeField]
	private float reachPointDistance = 1f;

	[Range(-1f, 1f)]
	[SerializeField]
	private float xOffset;

	[Range(-1f, 1f)]
	[SerializeField]
	private float zOffset;

	[SerializeField]
	private float yOffset;

	[SerializeField]
	private float targetMovementSpeed = 5f;

	private Vector3 targetPoint = Vector3.zero;
}
