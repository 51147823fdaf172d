/*
 * Drives an AI toward the nearest player on the host and hands control to other states when the
 * chase ends. EnterState records the current position as a leash origin, sets the movement type
 * and starting speeds, and picks a target. UpdateState then re-checks the closest player every
 * frame, gives up to fallbackState when the AI has strayed too far or no player exists, and
 * otherwise calls Chase. Chase moves the AI by the configured movement type, can turn in place
 * while the target is behind, and switches to nextState once in range or to unreachableState when
 * a navmesh move fails. ExitState restores Translate movement.
 */
using UnityEngine;

public class AI_State_Chase : AI_State
{
	[SerializeField]
	private float distanceToChaseTarget = 2f;

	[SerializeField]
	private bool ignoreYDistance;

	[SerializeField]
	private AI_State nextState;

	[SerializeField]
	protected AI_State fallbackState;

	[SerializeField]
	protected AI_State unreachableState;

	/// <summary>
	/// Leash radius around startChaseOrigin; a distance exactly equal to it still counts as inside.
	/// </summary>
	[SerializeField]
	public float distanceFromOrigin = 10f;

	[SerializeField]
	private float targetMovementSpeed = 1f;

	[SerializeField]
	[Tooltip("0 means no lerping is applied")]
	private float targetMovementLerpSpeed;

	[SerializeField]
	private bool standStillIfBehind;

	[SerializeField]
	private bool ignoreZRotation;

	[SerializeField]
	private float targetRotationSpeed;

	[SerializeField]
	[Tooltip("0 means no lerping is applied")]
	private float targetRotationLerpSpeed;

	[SerializeField]
	private bool useVision;

	[SerializeField]
	protected MovementType movementType;

	[SerializeField]
	protected Network_Player target;

	protected Raft_Network network;

	/// <summary>
	/// Captured in EnterState; both the leash check and the gizmos measure from it.
	/// </summary>
	private Vector3 startChaseOrigin;

	protected override void Start()
	{
		base.Start();
		network = ComponentManager<Raft_Network>.Value;
	}

	private void OnDrawGizmos()
	{
		if (!active || !Raft_Network.IsHost)
		{
			return;
		}
		if (target != null)
		{
			if (stateMachine.movement.MovementType == MovementType.NavmeshAgent)
			{
				Gizmos.color = Color.green;
				Gizmos.DrawSphere(stateMachine.movement.agent.pathEndPosition, 0.5f);
			}
			else
			{
				Gizmos.color = Color.green;
				Gizmos.DrawSphere(target.FeetPosition, 0.5f);
			}
			Gizmos.color = Color.white;
			Gizmos.DrawLine(((Component)stateMachine).transform.position, target.FeetPosition);
		}
		// The colour runs from green at the origin to red at the leash edge; for example, 5 of 10
		// units away gives an even mix.
		Gizmos.color = Color.Lerp(Color.green, Color.red, Helper.MapValue(0f, distanceFromOrigin, DistanceFromOrigin(((Component)stateMachine).transform.position), 0f, 1f));
		Gizmos.DrawSphere(startChaseOrigin, 0.5f);
		Gizmos.DrawLine(((Component)stateMachine).transform.position, startChaseOrigin);
		Gizmos.color = Color.red;
		// This point lies on the leash boundary in the direction of the current position, so the
		// red line shows how much room the AI has left.
		Vector3 vector = startChaseOrigin + (((Component)stateMachine).transform.position - startChaseOrigin).normalized * distanceFromOrigin;
		Gizmos.DrawLine(vector, startChaseOrigin);
		Gizmos.DrawCube(vector, Vector3.one / 2f);
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (!Raft_Network.IsHost)
		{
			return;
		}
		// This is called every frame, so it may itself switch to fallbackState and return null
		// when no player is found.
		Network_Player network_Player = FindNewTarget();
		if (!IsWithinOriginRange(((Component)stateMachine).transform.position))
		{
			stateMachine.ChangeState(fallbackState);
		}
		else if (target == null || target != network_Player)
		{
			target = network_Player;
		}
		else
		{
			Vector3 vector = target.FeetPosition;
			if (stateMachine.movement.MovementType == MovementType.NavmeshAgent)
			{
				// Snaps the goal onto the navmesh within 1 unit, so the agent is given a point it
				// can reach.
				vector = Helper.GetClosestPointOnNavMesh(vector, 1f);
			}
			Chase(target, vector);
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		startChaseOrigin = ((Component)stateMachine).transform.position;
		// With no lerp, the speed is applied at once; otherwise it starts at 0 and Chase ramps it
		// toward targetMovementSpeed each frame.
		if (targetMovementLerpSpeed == 0f && targetMovementSpeed != 0f)
		{
			stateMachine.movement.SetMovementSpeed(targetMovementSpeed, resetLerp: true);
		}
		else
		{
			stateMachine.movement.SetMovementSpeed(0f, resetLerp: true);
		}
		if (targetRotationLerpSpeed == 0f && targetRotationSpeed != 0f)
		{
			stateMachine.movement.SetRotationSpeed(targetRotationSpeed, resetLerp: true);
		}
		else
		{
			stateMachine.movement.SetRotationSpeed(0f, resetLerp: true);
		}
		stateMachine.movement.SetMovementType(movementType);
		if (Raft_Network.IsHost)
		{
			target = FindNewTarget();
		}
	}

	public override void ExitState()
	{
		base.ExitState();
		// Resets to Translate whatever movementType this state set, so the next state starts from
		// that type.
		stateMachine.movement.SetMovementType(MovementType.Translate);
	}

	protected virtual void Chase(Network_Player targetPlayer, Vector3 chasePosition)
	{
		if (targetMovementLerpSpeed != 0f)
		{
			stateMachine.movement.ChangeMovementSpeedTowards(targetMovementSpeed, targetMovementLerpSpeed);
		}
		if (targetRotationLerpSpeed != 0f)
		{
			stateMachine.movement.ChangeRotationSpeedTowards(targetRotationSpeed, targetRotationLerpSpeed);
		}
		bool flag = false;
		// The forward and offset vectors are flattened to the XZ plane, so only horizontal bearing
		// counts. Vector3.Angle gives 0 to 180 degrees, so a target more than 45 degrees off the
		// model's facing, for example 90 degrees to the side, makes the AI turn instead of
		// advancing; Rigidbody_LookObstruction still uses its move call.
		if (standStillIfBehind)
		{
			Vector3 forward = stateMachine.movement.model.forward;
			Vector3 to = chasePosition - ((Component)stateMachine).transform.position;
			forward.y = (to.y = 0f);
			if (Mathf.Abs(Vector3.Angle(forward, to)) > 45f)
			{
				switch (movementType)
				{
				case MovementType.Rigidbody_LookObstruction:
					stateMachine.movement.MoveLookObstruction_RigidBodyMove(((Component)stateMachine).transform, chasePosition, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
					break;
				case MovementType.Translate:
				case MovementType.NavmeshAgent:
				case MovementType.Rigidbody:
					stateMachine.movement.LookDirection(chasePosition - ((Component)stateMachine).transform.position, stateMachine.movement.RotationSpeed, ignoreZRotation);
					break;
				}
			}
			else
			{
				flag = true;
			}
		}
		else
		{
			flag = true;
		}
		if (flag)
		{
			switch (movementType)
			{
			case MovementType.Translate:
				stateMachine.movement.MoveLookObstruction_Translate(((Component)stateMachine).transform, chasePosition, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
				break;
			case MovementType.NavmeshAgent:
				// A false result switches to unreachableState and returns before the range check.
				if (!stateMachine.movement.MoveLook_Navmesh(chasePosition, stateMachine.movement.MovementSpeed))
				{
					stateMachine.ChangeState(unreachableState);
					return;
				}
				break;
			case MovementType.Rigidbody_LookObstruction:
				stateMachine.movement.MoveLookObstruction_RigidBodyMove(((Component)stateMachine).transform, chasePosition, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
				break;
			case MovementType.GoldenRule:
				stateMachine.movement.GoldenRuleMovement(chasePosition, stateMachine.rigid, stateMachine.movement.MovementSpeed);
				break;
			}
		}
		// Range is tested against chasePosition, which for navmesh movement is the snapped point
		// rather than the player's feet.
		if (IsInRangeOfPoint(chasePosition))
		{
			if (!useVision)
			{
				stateMachine.ChangeState(nextState);
			}
			else if (Helper.HasVisionToPlayer(targetPlayer, ((Component)this).transform.position, false, false, QueryTriggerInteraction.Ignore))
			{
				stateMachine.ChangeState(nextState);
			}
		}
	}

	protected virtual Network_Player FindNewTarget()
	{
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		// Picks the player closest to the AI, dead players included; with none, it switches to
		// fallbackState and returns null.
		Network_Player network_Player = Helper.ClosestPlayerToPoint(((Component)stateMachine).transform.position, ignoreDead: false);
		if (network_Player != null)
		{
			return network_Player;
		}
		stateMachine.ChangeState(fallbackState);
		return null;
	}

	protected virtual bool IsInRangeOfPoint(Vector3 point)
	{
		if (ignoreYDistance)
		{
			// Copies the AI's own height onto the point so only horizontal distance is compared;
			// with distanceToChaseTarget 2, a player 1.5 units away horizontally but 3 units below
			// counts as in range.
			point.y = ((Component)stateMachine).transform.position.y;
		}
		if (Helper.WithinDistance(((Component)stateMachine).transform.position, point, distanceToChaseTarget))
		{
			return true;
		}
		return false;
	}

	private float DistanceFromOrigin(Vector3 pos)
	{
		return Vector3.Distance(pos, startChaseOrigin);
	}

	private bool IsWithinOriginRange(Vector3 pos)
	{
		return DistanceFromOrigin(pos) <= distanceFromOrigin;
	}
}
