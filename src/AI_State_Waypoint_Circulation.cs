/*
 * The host patrols along linked waypoints. On entry it targets the nearest waypoint and moves
 * toward it each update, using the normal movement type or an unstuck fallback. On arrival it
 * takes the next or previous link and reverses direction at the end of a chain. The waypoint
 * handler can be switched on a timer between objects of interest listed by ID, and events report
 * each target change, traversal and gateway use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AI_State_Waypoint_Circulation : AI_State
{
	/// <summary>
	/// Used instead of movementType while the unstuck tracker reports stuck. Only the four types
	/// handled in HandleStuckMovement move the AI; any other value leaves it still.
	/// </summary>
	public MovementType unstuckMovementType = MovementType.Translate_Simple;

	/// <summary>
	/// Compared against the distance from the movement model, not from the state machine's
	/// transform.
	/// </summary>
	public float distanceToReach = 3f;

	/// <summary>
	/// Zero or below sets the speed at once; otherwise the speed is lerped from the current speed
	/// over this many seconds. rotationLerpTime works the same way for rotation.
	/// </summary>
	public float movementLerpTime = 1.5f;

	public float rotationLerpTime = 0.8f;

	public float movementCirculationSpeed = 10f;

	public float movementRotationSpeed = 10f;

	public WaypointHandler waypointHandler;

	/// <summary>
	/// Object-of-interest IDs to rotate between. When the list is empty, the switch timer is
	/// neither subscribed nor ticked.
	/// </summary>
	public List<ObjectOfInterestType> cirulationIDInterestTypes = new List<ObjectOfInterestType>();

	/// <summary>
	/// Current movement target. It is the nearest waypoint only when first picked; after that it
	/// follows the links.
	/// </summary>
	public Waypoint closest;

	public Waypoint previous;

	public Unstuck_Tracker unstuckTracker;

	/// <summary>
	/// Raised after HandleOnReachWaypoint. With the base implementation, closest has already moved
	/// on, so listeners receive the newly chosen waypoint.
	/// </summary>
	public Action<Waypoint> OnWayPointReached;

	public Action<Waypoint> OnNewWaypointTarget;

	/// <summary>
	/// The from argument is null when the first target is assigned after ResetState.
	/// </summary>
	public Action<Waypoint, Waypoint> OnWaypointTraversed;

	public Action<Waypoint, Waypoint> OnGatewayUsed;

	[SerializeField]
	private MovementType movementType = MovementType.Rigidbody_LookObstruction;

	/// <summary>
	/// True follows previous links and false follows next links. EnterState sets it at random.
	/// </summary>
	public bool reverseWaypointMovementDirection;

	public ObjectOfInterestType currentCirculationID;

	public bool randomizeStartCirculationID;

	public bool randomizeCirculationIDEveryTime;

	public TimerEventer timer_cirulationSwitcher;

	/// <summary>
	/// True from entry until the first waypoint is reached. It only matters for the Rigidbody
	/// movement type.
	/// </summary>
	private bool isChasingInitialWaypoint;

	/// <summary>
	/// Starts at 0, so the first sequential switch goes to index 1.
	/// </summary>
	private int currentCirculationIndex;

	/// <summary>
	/// Set only by HandleMovement and used only for the gizmo, so it is not updated during stuck
	/// movement.
	/// </summary>
	private Vector3 targetPoint;

	public bool IsConsideredStuck
	{
		get
		{
			if (!(unstuckTracker != null))
			{
				return false;
			}
			return unstuckTracker.IsConsideredStuck;
		}
	}

	public bool HasReachedWayPoint
	{
		get
		{
			if (!(closest != null))
			{
				return false;
			}
			float num = Vector3.Distance(closest.transform.position, stateMachine.movement.model.position);
			return num <= distanceToReach;
		}
	}

	/// <summary>
	/// Runs only on the host with at least one ID. The random start pick goes through
	/// UpdateCirculationID, which replaces the handler and retargets at once.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (Raft_Network.IsHost && cirulationIDInterestTypes.Count > 0)
		{
			if (randomizeStartCirculationID)
			{
				UpdateCirculationID(cirulationIDInterestTypes[UnityEngine.Random.Range(0, cirulationIDInterestTypes.Count)]);
			}
			timer_cirulationSwitcher.OnTimerReached += OnSwitchCirulationID;
		}
	}

	/// <summary>
	/// Removing a handler that was never added is a no-op for C# events, so clients and empty lists
	/// are covered here.
	/// </summary>
	protected override void Destroy()
	{
		base.Destroy();
		timer_cirulationSwitcher.OnTimerReached -= OnSwitchCirulationID;
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(base.transform.position, targetPoint);
		Gizmos.DrawCube(targetPoint, Vector3.one);
	}

	public void CheckForClosesWaypoint()
	{
		SetNewClosestWaypoint(waypointHandler.GetClosestWaypoint(stateMachine.transform.position));
	}

	public void CheckForClosesWaypointInVision()
	{
		SetNewClosestWaypoint(waypointHandler.GetClosestWaypoint(stateMachine.transform.position, requiresVision: true));
	}

	/// <summary>
	/// Order matters here. ResetState clears the old targets before any new target is picked, and
	/// base.EnterState runs last, after movement and target are set up.
	/// </summary>
	public override void EnterState()
	{
		if (Raft_Network.IsHost && unstuckTracker != null)
		{
			unstuckTracker.OnStuckValueChanged += OnIsStuck;
		}
		ResetState();
		stateMachine.movement.SetMovementType(movementType);
		// The integer Random.Range excludes its upper bound, giving 0 or 1, which is a coin flip
		// for the patrol direction.
		reverseWaypointMovementDirection = Helper.IntToBool(UnityEngine.Random.Range(0, 2));
		if (movementLerpTime <= 0f)
		{
			stateMachine.movement.SetMovementSpeed(movementCirculationSpeed);
		}
		else
		{
			stateMachine.movement.LerpMovementSpeedTowards(movementCirculationSpeed, movementLerpTime, stateMachine.movement.MovementSpeed);
		}
		if (rotationLerpTime <= 0f)
		{
			stateMachine.movement.SetRotationSpeed(movementRotationSpeed);
		}
		else
		{
			stateMachine.movement.LerpRotationSpeedTowards(movementRotationSpeed, rotationLerpTime, stateMachine.movement.RotationSpeed);
		}
		// The handler is found in this order: the field, then the object of interest for the
		// current ID, then the handler of the connected spawner.
		if (waypointHandler == null)
		{
			UpdateWaypointHandler();
			if (waypointHandler == null)
			{
				AI_NetworkBehaviour component = stateMachine.GetComponent<AI_NetworkBehaviour>();
				if (component != null && component.connectedSpawner != null && component.connectedSpawner.waypointHandler != null)
				{
					waypointHandler = component.connectedSpawner.waypointHandler;
				}
			}
		}
		if (waypointHandler == null)
		{
			UnityEngine.Debug.Log("Unable to find proper waypoint manager");
		}
		else
		{
			OnStateEnterWaypointAssign();
		}
		base.EnterState();
	}

	/// <summary>
	/// Calling OnIsStuck with false after unsubscribing leaves the rigidbody non-kinematic when
	/// leaving mid-stuck.
	/// </summary>
	public override void ExitState()
	{
		if (Raft_Network.IsHost && unstuckTracker != null)
		{
			unstuckTracker.OnStuckValueChanged -= OnIsStuck;
			OnIsStuck(value: false, unstuckTracker);
		}
		stateMachine.movement.SetMovementType(MovementType.None);
		base.ExitState();
	}

	/// <summary>
	/// Clients return before base.UpdateState, so the whole update, base included, runs only on the
	/// host.
	/// </summary>
	public override void UpdateState()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		base.UpdateState();
		if (cirulationIDInterestTypes.Count > 0)
		{
			timer_cirulationSwitcher.DoUpdate(Time.deltaTime);
		}
		if (waypointHandler == null)
		{
			UpdateWaypointHandler();
		}
		// A null target, after entry or at a dead end, is replaced by the nearest waypoint in the
		// same update.
		if (closest == null && waypointHandler != null)
		{
			SetNewClosestWaypoint(waypointHandler.GetClosestWaypoint(stateMachine.transform.position));
		}
		if (closest != null)
		{
			if (IsConsideredStuck)
			{
				HandleStuckMovement(closest.transform.position, unstuckMovementType);
			}
			else
			{
				HandleMovement(closest.transform.position, movementType);
			}
			if (HasReachedWayPoint)
			{
				HandleOnReachWaypoint(closest);
				OnWayPointReached?.Invoke(closest);
			}
		}
	}

	/// <summary>
	/// The initial-chase flag is true only if a waypoint was found.
	/// </summary>
	public virtual void OnStateEnterWaypointAssign()
	{
		SetNewClosestWaypoint(waypointHandler.GetClosestWaypoint(stateMachine.transform.position));
		isChasingInitialWaypoint = closest != null;
	}

	/// <summary>
	/// Example: moving forward onto the last waypoint, next is null, so the direction flips and
	/// previous becomes the target. If both links are null, the target becomes null and UpdateState
	/// picks the nearest waypoint again.
	/// </summary>
	public virtual void HandleOnReachWaypoint(Waypoint waypoint)
	{
		isChasingInitialWaypoint = false;
		Waypoint waypoint2 = (reverseWaypointMovementDirection ? waypoint.previous : waypoint.next);
		if (waypoint2 == null)
		{
			reverseWaypointMovementDirection = !reverseWaypointMovementDirection;
			waypoint2 = (reverseWaypointMovementDirection ? waypoint.previous : waypoint.next);
		}
		SetNewClosestWaypoint(waypoint2);
	}

	/// <summary>
	/// Throws if no object is registered for the ID, unlike UpdateWaypointHandler, which checks for
	/// null.
	/// </summary>
	public void UpdateCirculationID(ObjectOfInterestType ID)
	{
		currentCirculationID = ID;
		waypointHandler = ObjectManager.GetObjectOfInterest(currentCirculationID).GetComponentInChildren<WaypointHandler>(includeInactive: true);
		SetNewClosestWaypoint(waypointHandler.GetClosestWaypoint(stateMachine.movement.model.transform.position));
	}

	/// <summary>
	/// Setting the same waypoint does nothing. Otherwise OnNewWaypointTarget fires before the
	/// fields change, and the move counts as gateway use only when the old target's gateway is
	/// exactly the new waypoint.
	/// </summary>
	public void SetNewClosestWaypoint(Waypoint waypoint)
	{
		if (!(waypoint == closest))
		{
			OnNewWaypointTarget?.Invoke(waypoint);
			previous = closest;
			if (closest != null && closest.gateway != null && closest.gateway == waypoint)
			{
				OnLocalGateWayUse(closest, waypoint);
			}
			else
			{
				OnLocalWaypointUsed(closest, waypoint);
			}
			closest = waypoint;
		}
	}

	/// <summary>
	/// The handler is left unchanged when nothing is registered under the current ID.
	/// </summary>
	public void UpdateWaypointHandler()
	{
		Transform objectOfInterest = ObjectManager.GetObjectOfInterest(currentCirculationID);
		if (objectOfInterest != null)
		{
			waypointHandler = objectOfInterest.GetComponentInChildren<WaypointHandler>(includeInactive: true);
		}
	}

	protected virtual void OnLocalWaypointUsed(Waypoint from, Waypoint to)
	{
		OnWaypointTraversed?.Invoke(from, to);
	}

	protected virtual void OnLocalGateWayUse(Waypoint from, Waypoint to)
	{
		OnGatewayUsed?.Invoke(from, to);
	}

	/// <summary>
	/// Movement types without a case here, such as the translate types, make the AI stand still
	/// while not stuck.
	/// </summary>
	private void HandleMovement(Vector3 targetPoint, MovementType movementType)
	{
		this.targetPoint = targetPoint;
		switch (movementType)
		{
		case MovementType.NavmeshAgent:
			// A disabled navmesh agent is switched back on before use.
			if (stateMachine.movement.agent != null && !stateMachine.movement.agent.enabled)
			{
				stateMachine.movement.agent.enabled = true;
			}
			stateMachine.movement.MoveLook_Navmesh(targetPoint, stateMachine.movement.MovementSpeed);
			break;
		case MovementType.Rigidbody:
			// Until the first waypoint is reached, the obstruction-aware rigidbody move is used;
			// after that, the plain rigid move.
			if (isChasingInitialWaypoint)
			{
				stateMachine.movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
			}
			else
			{
				stateMachine.movement.MoveLook_Rigid(stateMachine.transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
			}
			break;
		case MovementType.Rigidbody_LookObstruction:
			stateMachine.movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
			break;
		case MovementType.GoldenRule:
			stateMachine.movement.GoldenRuleMovement(targetPoint, stateMachine.rigid, stateMachine.movement.MovementSpeed);
			break;
		}
	}

	private void HandleStuckMovement(Vector3 targetPoint, MovementType unstuckMovementType)
	{
		switch (unstuckMovementType)
		{
		case MovementType.Translate_Simple:
			stateMachine.movement.MoveLook_Translate(stateMachine.transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
			break;
		case MovementType.Translate:
			stateMachine.movement.MoveLookObstruction_Translate(stateMachine.transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
			break;
		case MovementType.Rigidbody_LookObstruction:
			stateMachine.movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
			break;
		case MovementType.GoldenRule:
			stateMachine.movement.GoldenRuleMovement(targetPoint, stateMachine.rigid, stateMachine.movement.MovementSpeed);
			break;
		}
	}

	/// <summary>
	/// Random mode redraws until the ID differs from the current one, and stops after a single draw
	/// when the list has only one entry; for example, with [A, B] and A current it draws until it
	/// gets B. Sequential mode wraps around: with 3 entries, index 2 advances to 3, which exceeds
	/// 2, so it resets to 0.
	/// </summary>
	private void OnSwitchCirulationID()
	{
		if (randomizeCirculationIDEveryTime)
		{
			ObjectOfInterestType objectOfInterestType = currentCirculationID;
			do
			{
				currentCirculationID = cirulationIDInterestTypes[UnityEngine.Random.Range(0, cirulationIDInterestTypes.Count)];
				if (currentCirculationID != objectOfInterestType)
				{
					break;
				}
			}
			while (cirulationIDInterestTypes.Count > 1);
		}
		else
		{
			currentCirculationIndex++;
			if (currentCirculationIndex > cirulationIDInterestTypes.Count - 1)
			{
				currentCirculationIndex = 0;
			}
			currentCirculationID = cirulationIDInterestTypes[currentCirculationIndex];
		}
		UpdateCirculationID(currentCirculationID);
	}

	/// <summary>
	/// The rigidbody is kinematic exactly while stuck. Calls without a state machine or rigidbody
	/// are ignored.
	/// </summary>
	private void OnIsStuck(bool value, Unstuck_Tracker unstuckTracker)
	{
		if (stateMachine != null && stateMachine.rigid != null)
		{
			stateMachine.rigid.isKinematic = value;
		}
	}

	private void ResetState()
	{
		previous = null;
		closest = null;
	}

	public override RGD_AI_State SaveState()
	{
		return base.SaveState();
	}
}
