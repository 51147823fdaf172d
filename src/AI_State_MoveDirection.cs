/*
 * Moves the AI along a fixed direction chosen on entry, optionally handing over to nextState after
 * moveTime seconds. EnterState converts a local direction to world space once, so it stays fixed
 * even if the AI turns. On the host, each frame eases the speed toward targetMovementSpeed and,
 * only for Translate_Simple movement, steers toward TargetPoint.
 */
using UnityEngine;

public class AI_State_MoveDirection : AI_State
{
	public Vector3 TargetPoint
	{
		get
		{
			// Ten times moveDirection ahead of the current position, so it keeps moving with the
			// AI: direction (0,0,1) from (2,0,0) gives (2,0,10).
			return this.stateMachine.transform.position + this.moveDirection * 10f;
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (Raft_Network.IsHost)
		{
			this.MoveInDirection();
			if (this.nextState != null && this.moveTime > 0f)
			{
				this.timer -= Time.deltaTime;
				if (this.timer <= 0f)
				{
					this.stateMachine.ChangeState(this.nextState);
				}
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (this.active && Application.isPlaying)
		{
			Gizmos.DrawLine(base.transform.position, this.TargetPoint);
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		this.timer = this.moveTime;
		this.moveDirection = (this.localDirection ? this.stateMachine.transform.TransformDirection(this.direction) : this.direction);
		this.stateMachine.movement.SetMovementType(this.movementType);
	}

	private void MoveInDirection()
	{
		this.stateMachine.movement.ChangeMovementSpeedTowards(this.targetMovementSpeed, 5f);
		if (this.movementType == MovementType.Translate_Simple)
		{
			this.stateMachine.movement.MoveLook_Translate(this.stateMachine.transform, this.TargetPoint, this.stateMachine.movement.MovementSpeed, this.stateMachine.movement.RotationSpeed);
		}
	}

	[SerializeField]
	private MovementType movementType;

	[SerializeField]
	private Vector3 direction;

	[SerializeField]
	private bool localDirection;

	[SerializeField]
	private AI_State nextState;

	[Tooltip("0 = infinity")]
	[SerializeField]
	private float moveTime;

	[SerializeField]
	private float targetMovementSpeed = 5f;

	private float timer;

	private Vector3 moveDirection;
}
