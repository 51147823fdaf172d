/*
 * This is a flee state. On entry the host picks a point away from the closest player, and the
 * creature runs there on the navmesh. Each host frame it follows that point and picks a new one
 * when navmesh movement fails. It switches to reachTargetState on arrival, and, if seePlayerState
 * is set, switches to that state when a player comes within distanceToDetectPlayer. Movement type,
 * speed and rotation are set on entry and reset on exit.
 */
using UnityEngine;

public class AI_State_Runaway : AI_State
{
	[SerializeField]
	private float runawayMinDistance = 20f;

	[SerializeField]
	private float runawayMaxDistance = 35f;

	[SerializeField]
	private AI_State reachTargetState;

	[SerializeField]
	private float targetPointDistance = 2f;

	[SerializeField]
	private float movementSpeed = 6f;

	[SerializeField]
	private float navmeshSnapDistance = 3f;

	[SerializeField]
	private bool useDefaultRotationSpeed = true;

	[SerializeField]
	private float rotationSpeed = 3f;

	[SerializeField]
	private AI_State seePlayerState;

	[SerializeField]
	private float distanceToDetectPlayer;

	/// <summary>
	/// Vector3.zero means no point was chosen; in that case UpdateState leaves for reachTargetState
	/// right away.
	/// </summary>
	private Vector3 runToTargetPoint = Vector3.zero;

	private void OnDrawGizmos()
	{
		if (active)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(runToTargetPoint, 0.5f);
			Gizmos.color = Color.white;
			Gizmos.DrawLine(stateMachine.transform.position, runToTargetPoint);
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		if (Raft_Network.IsHost)
		{
			Vector3 directionPoint = CalculateRunToPoint();
			// The flee point is passed through a navmesh lookup in its direction from the
			// creature, limited by navmeshSnapDistance.
			runToTargetPoint = Helper.GetClosestPointOnNavMeshInDirectionTo(stateMachine.transform.position, directionPoint, 0f, 1f, navmeshSnapDistance);
		}
		if (!(stateMachine.movement != null))
		{
			return;
		}
		stateMachine.movement.SetMovementType(MovementType.NavmeshAgent);
		stateMachine.movement.SetMovementSpeed(movementSpeed);
		if (useDefaultRotationSpeed)
		{
			stateMachine.movement.SetRotationSpeed(stateMachine.movement.defaultRotationSpeed);
		}
		else
		{
			stateMachine.movement.SetRotationSpeed(rotationSpeed);
		}
	}

	public override void ExitState()
	{
		base.ExitState();
		if (stateMachine.movement != null)
		{
			stateMachine.movement.SetMovementType(MovementType.None);
			stateMachine.movement.SetMovementSpeed(stateMachine.movement.defaultMovementSpeed);
			stateMachine.movement.SetRotationSpeed(stateMachine.movement.defaultRotationSpeed);
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (!Raft_Network.IsHost)
		{
			return;
		}
		if (runToTargetPoint == Vector3.zero)
		{
			stateMachine.ChangeState(reachTargetState);
			return;
		}
		// When MoveLook_Navmesh returns false, a fresh flee point is picked instead of retrying
		// the old one.
		if (!stateMachine.movement.MoveLook_Navmesh(runToTargetPoint, stateMachine.movement.MovementSpeed))
		{
			runToTargetPoint = CalculateRunToPoint();
		}
		else
		{
			if (TargetReached())
			{
				stateMachine.ChangeState(reachTargetState);
				return;
			}
			if (!(seePlayerState != null))
			{
				return;
			}
			Network_Player network_Player = Helper.ClosestPlayerToPoint(stateMachine.transform.position, distanceToDetectPlayer);
			if ((bool)network_Player)
			{
				// With navmesh movement, the player must also be reachable by a valid path.
				// Translate, CharacterController and None switch at once, and all other movement
				// types never switch.
				switch (stateMachine.movement.MovementType)
				{
				case MovementType.NavmeshAgent:
					if (stateMachine.movement.agent.enabled && stateMachine.movement.IsValidNavmeshPath(network_Player, snapToClosestNavmesh: false))
					{
						stateMachine.ChangeState(seePlayerState);
					}
					break;
				case MovementType.Translate:
				case MovementType.CharacterController:
				case MovementType.None:
					stateMachine.ChangeState(seePlayerState);
					break;
				}
			}
		}
	}

	protected virtual bool TargetReached()
	{
		return Vector3.Distance(stateMachine.transform.position, runToTargetPoint) < targetPointDistance;
	}

	/// <summary>
	/// Picks a spot between runawayMinDistance and runawayMaxDistance (20 to 35 by default) along
	/// the line from the closest player through the creature, then randomizes it. With no player
	/// present, it returns the creature's own position.
	/// </summary>
	private Vector3 CalculateRunToPoint()
	{
		Network_Player network_Player = Helper.ClosestPlayerToPoint(stateMachine.transform.position);
		if (network_Player != null)
		{
			Vector3 normalized = (stateMachine.transform.position - network_Player.transform.position).normalized;
			return GetRandomTargetPoint(stateMachine.transform.position + normalized * Random.Range(runawayMinDistance, runawayMaxDistance));
		}
		return stateMachine.transform.position;
	}

	/// <summary>
	/// Shifts center by up to radius (5 by default) and snaps the result to the navmesh, searching
	/// within radius plus 5, which is 10 by default.
	/// </summary>
	private Vector3 GetRandomTargetPoint(Vector3 center, float radius = 5f)
	{
		return Helper.GetClosestPointOnNavMesh(center + Random.insideUnitSphere * radius, radius + 5f);
	}
}
