/*
 * Makes the AI wander between random points around a spawn position on the host, and hands over to
 * nextState when a living player comes within playerDistance. The centre is the spawnPoint
 * transform when one is set, otherwise startPosition, which Start moves to a connected spawner and
 * SetNewSpawnPoint can replace. Circulate picks a point whenever targetPoint is Vector3.zero,
 * moves toward it with the chosen movement type, and on arrival either switches to
 * reachedPointState or picks a new point. GetValidTargetPoint draws candidates through
 * GetRandomTargetPoint and accepts one by height and by line of sight or navmesh path.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class AI_State_CirculateSpawn : AI_State
{
	[SerializeField]
	protected AI_State nextState;

	[SerializeField]
	protected float playerDistance = 1f;

	[SerializeField]
	private bool useVisionToPlayer;

	[SerializeField]
	private AI_State reachedPointState;

	[SerializeField]
	private bool findNewTargetPointAtStart;

	[SerializeField]
	protected Transform spawnPoint;

	[SerializeField]
	protected float pointDistance = 0.5f;

	[SerializeField]
	protected float circulationRadius = 1f;

	[SerializeField]
	protected float circulationRadiusMin;

	[SerializeField]
	protected float heightDifference = 15f;

	[SerializeField]
	protected MovementType movementType;

	[SerializeField]
	protected float targetMovementSpeed = 1f;

	[SerializeField]
	protected int attemptsToFindPoint = 15;

	/// <summary>
	/// Holds the network's remoteUsers dictionary, assigned in Start; it stays null when no network
	/// exists.
	/// </summary>
	protected Dictionary<CSteamID, Network_Player> users;

	protected Vector3 targetPoint;

	private Vector3 startPosition;

	public Vector3 SpawnPointPosition
	{
		get
		{
			if (spawnPoint == null)
			{
				return startPosition;
			}
			return spawnPoint.position;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The default centre is the AI's own position, replaced in Start when a connected spawner
		// exists.
		startPosition = ((Component)this).transform.position;
	}

	protected override void Start()
	{
		base.Start();
		if (ComponentManager<Raft_Network>.Value != null)
		{
			users = ComponentManager<Raft_Network>.Value.remoteUsers;
		}
		if (stateMachine != null)
		{
			AI_NetworkBehaviour component = ((Component)stateMachine).GetComponent<AI_NetworkBehaviour>();
			if (component != null && component.connectedSpawner != null)
			{
				startPosition = ((Component)component.connectedSpawner).transform.position;
			}
		}
		// Falls back to the spawner's referencePoint only when no spawnPoint was assigned.
		if (spawnPoint == null)
		{
			AI_NetworkBehaviour component2 = ((Component)stateMachine).GetComponent<AI_NetworkBehaviour>();
			if (component2 != null && component2.connectedSpawner != null && component2.connectedSpawner.referencePoint != null)
			{
				spawnPoint = component2.connectedSpawner.referencePoint;
			}
		}
	}

	public override void UpdateState()
	{
		if (Raft_Network.IsHost)
		{
			Circulate();
			if (nextState != null && PlayerIsWithinRange())
			{
				stateMachine.ChangeState(nextState);
			}
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		stateMachine.movement.SetMovementType(movementType);
		// Otherwise the previous targetPoint is kept; an initial zero is filled in later by
		// Circulate.
		if (Raft_Network.IsHost && (findNewTargetPointAtStart || (stateMachine.movement.agent != null && ((Behaviour)stateMachine.movement.agent).enabled)))
		{
			targetPoint = GetValidTargetPoint();
		}
	}

	public override void OnWorldShift(Vector3 shift)
	{
		base.OnWorldShift(shift);
		// SpawnPointPosition reads a spawnPoint transform directly, so the stored positions matter
		// only when there is none.
		if (spawnPoint == null)
		{
			startPosition -= shift;
			targetPoint -= shift;
		}
	}

	public void SetNewSpawnPoint(Vector3 newSpawnPoint)
	{
		// Takes effect only while spawnPoint is null, because SpawnPointPosition prefers the
		// transform.
		startPosition = newSpawnPoint;
	}

	protected void Circulate()
	{
		// With navmesh movement, nothing happens until the agent exists, is enabled and is on the
		// navmesh.
		if (movementType == MovementType.NavmeshAgent && (stateMachine == null || stateMachine.movement == null || stateMachine.movement.agent == null || !((Behaviour)stateMachine.movement.agent).enabled || !stateMachine.movement.agent.isOnNavMesh))
		{
			return;
		}
		if (targetPoint == Vector3.zero)
		{
			targetPoint = GetValidTargetPoint();
			if (targetPoint == Vector3.zero)
			{
				return;
			}
		}
		stateMachine.movement.ChangeMovementSpeedTowards(targetMovementSpeed, 5f);
		if (movementType == MovementType.NavmeshAgent)
		{
			// A failed navmesh move replaces the point and returns, skipping the arrival check
			// this frame.
			if (!stateMachine.movement.MoveLook_Navmesh(targetPoint, stateMachine.movement.MovementSpeed))
			{
				targetPoint = GetValidTargetPoint();
				return;
			}
		}
		else if (movementType == MovementType.Translate)
		{
			stateMachine.movement.MoveLookObstruction_Translate(((Component)stateMachine).transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
		}
		else if (movementType == MovementType.Translate_Simple)
		{
			stateMachine.movement.MoveLook_Translate(((Component)stateMachine).transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
		}
		else if (movementType == MovementType.Rigidbody_LookObstruction)
		{
			stateMachine.movement.MoveLookObstruction_RigidBodyMove(((Component)stateMachine).transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
		}
		else if (movementType == MovementType.GoldenRule)
		{
			stateMachine.movement.GoldenRuleMovement(targetPoint, stateMachine.rigid, stateMachine.movement.MovementSpeed);
		}
		if (Vector3.Distance(((Component)stateMachine).transform.position, targetPoint) < pointDistance)
		{
			if (reachedPointState != null)
			{
				stateMachine.ChangeState(reachedPointState);
			}
			else
			{
				targetPoint = GetValidTargetPoint();
			}
		}
	}

	protected virtual bool PlayerIsWithinRange()
	{
		if (users != null)
		{
			foreach (Network_Player value in users.Values)
			{
				if (!(value == null) && !value.PlayerScript.IsDead)
				{
					float num = Vector3.Distance(((Component)stateMachine).transform.position, ((Component)value).transform.position);
					if (num <= playerDistance)
					{
						// The first living player in range with a usable path decides the result.
						// With useVisionToPlayer, the ray stops 0.5 short of the player, for
						// example 3.5 units for a player 4 units away, and a blocked view returns
						// false without checking any further players.
						if (stateMachine.movement.MovementType != MovementType.NavmeshAgent || stateMachine.movement.IsValidNavmeshPath(value, false))
						{
							if (useVisionToPlayer)
							{
								return Helper.HasClearVision(((Component)this).transform.position, ((Component)value).transform.position, LayerMasks.MASK_Obstruction, num - 0.5f, QueryTriggerInteraction.Ignore);
							}
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	protected virtual Vector3 GetValidTargetPoint()
	{
		Vector3 randomTargetPoint = GetRandomTargetPoint();
		// Tests up to attemptsToFindPoint candidates; only Translate and NavmeshAgent can accept
		// one here, so other movement types get the last drawn point.
		for (int i = 0; i < attemptsToFindPoint; i++)
		{
			if (Mathf.Abs(((Component)stateMachine).transform.position.y - randomTargetPoint.y) <= heightDifference)
			{
				switch (movementType)
				{
				case MovementType.Translate:
				{
					Vector3 vector = randomTargetPoint - ((Component)stateMachine).transform.position;
					// Line of sight is checked over 90 percent of the distance to the candidate.
					if (Helper.HasClearVision(((Component)stateMachine).transform.position, randomTargetPoint, stateMachine.movement.obstructionLayer, vector.magnitude * 0.9f, QueryTriggerInteraction.Ignore))
					{
						return randomTargetPoint;
					}
					break;
				}
				case MovementType.NavmeshAgent:
					if (stateMachine.movement.IsValidNavmeshPath(randomTargetPoint))
					{
						return randomTargetPoint;
					}
					break;
				}
			}
			randomTargetPoint = GetRandomTargetPoint();
		}
		// If every attempt fails, the returned point is the one drawn after the last test and is
		// itself unchecked; with 0 attempts it is the first draw.
		return randomTargetPoint;
	}

	protected float GetCirculationRadius()
	{
		return Random.Range(circulationRadiusMin, circulationRadius);
	}

	private Vector3 GetRandomTargetPoint()
	{
		// The sphere sample is scaled by a radius between circulationRadiusMin and
		// circulationRadius, but the sample's length can be near 0, so points can still fall
		// inside the minimum; for example, a radius of 7 with a sample of length 0.3 gives 2.1
		// units.
		Vector3 vector = SpawnPointPosition + Random.insideUnitSphere * GetCirculationRadius();
		// Clamps the height to within heightDifference of the AI, so the height test in
		// GetValidTargetPoint can fail only after navmesh snapping changes it.
		vector.y = Mathf.Clamp(vector.y, ((Component)stateMachine).transform.position.y - heightDifference, ((Component)stateMachine).transform.position.y + heightDifference);
		if (movementType == MovementType.NavmeshAgent)
		{
			// Snaps the point to the navmesh, searching within circulationRadius + 5 of it.
			vector = Helper.GetClosestPointOnNavMesh(vector, circulationRadius + 5f);
		}
		return vector;
	}

	private bool HasDetectPlayerState()
	{
		return nextState != null;
	}
}
