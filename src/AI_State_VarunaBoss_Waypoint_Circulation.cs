/*
 * Moves the boss around per-floor waypoint rings. At each reached waypoint it either follows the
 * ring or passes through a gateway to the inner ring, the outer ring, or a higher floor.
 * outerCirculationWaypointsLeftBeforeGoingIn counts outer waypoints to pass before going in, and
 * RandomNewOuterCirculationCount rerolls it. confirmedCirculationID lags currentCirculationID
 * until the boss is inside the matching level area. While they differ on floor 2 or 3, the boss
 * heads for upward gateways. Using a gateway on the host also sphere-casts between its ends and
 * destroys the first boss wall after a delay.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AI_State_VarunaBoss_Waypoint_Circulation : AI_State_Waypoint_Circulation
{
	[SerializeField]
    private int minimumOuterCiculationWaypointCount = 2;

    [SerializeField]
    private int maximumOuterCiculationWaypointCount = 7;

	[SerializeField]
    private float gateWayDestuctionDelay = 0.35f;

	[SerializeField]
	private float seePlayerCooldownOnDestroyWall = 3f;

	public float gatewayMovementSpeed;
	public float gatewayRotationSpeed;
	/// <summary>
	/// Outer-ring waypoints still to pass before taking an inner gateway. It is forced to zero
	/// while an upper floor is pending.
	/// </summary>
	public int outerCirculationWaypointsLeftBeforeGoingIn;
	/// <summary>
	/// Floor the boss has actually reached; compared with currentCirculationID to detect a pending
	/// climb.
	/// </summary>
	public ObjectOfInterestType confirmedCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_1;
	private AI_StateMachine_Boss_Varuna bossStateMachine;

	protected override void Start()
	{
		base.Start();

		bossStateMachine = stateMachine as AI_StateMachine_Boss_Varuna;
	}

	public override void EnterState()
	{
		base.EnterState();

	}

	public override void UpdateState()
	{
		base.UpdateState();
	}

	public override void OnStateEnterWaypointAssign()
	{
		// Starts from the closest waypoint, found with the extra true flag, so a boss spawned
		// outside the area is routed in or out.
		SetNewClosestWaypoint(waypointHandler.GetClosestWaypoint(stateMachine.transform.position, true)); //If spawned outside of the area, it forces it to go in or out
	}

	public void RandomNewOuterCirculationCount()
    {
		// The integer Random.Range excludes its upper bound, so the +1 makes the maximum
		// reachable. The defaults give 2 to 7.
		outerCirculationWaypointsLeftBeforeGoingIn = UnityEngine.Random.Range(minimumOuterCiculationWaypointCount, maximumOuterCiculationWaypointCount + 1);
	}

	public override void HandleOnReachWaypoint(Waypoint waypoint)
	{
		bool handled = false;

		// hasReachedFloor1 tests bossArea_Level_2 and hasReachedFloor2 tests bossArea_Level_3.
		// Each is true when the normalized distance is above 0.
		bool hasReachedFloor1 = bossStateMachine.bossArea_Level_2.GetNormalizedDistanceToPoint(this.transform.position) > 0f;
		bool hasReachedFloor2 = bossStateMachine.bossArea_Level_3.GetNormalizedDistanceToPoint(this.transform.position) > 0f;

		bool waypointHandlerIsOnInnerFloor = waypoint.waypointID == Waypoint.WayPointID.VARUNA_BOSS_INNER;
		bool waypointHandlerIsCenter = waypoint.waypointID == Waypoint.WayPointID.VARUNA_BOSS_OUTER;
		
		//Assigns confirmed circulation floor, which occurs after a waypoint hits the first/second floor
		if(hasReachedFloor1 && currentCirculationID == ObjectOfInterestType.Varuna_Boss_Floor_2)
        {
			confirmedCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_2; //parent will change torwards waypoint handler when this update loop runs again
		}
		else if(hasReachedFloor2 && currentCirculationID == ObjectOfInterestType.Varuna_Boss_Floor_3)
        {
			confirmedCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_3; //parent will change torwards waypoint handler when this update loop runs again
		}

		

		// A climb is pending while confirmed differs from current and current is floor 2 or 3.
		bool floorUpdateToFloor2 = (confirmedCirculationID != currentCirculationID && currentCirculationID == ObjectOfInterestType.Varuna_Boss_Floor_2);
		bool floorUpdateToFloor3 = (confirmedCirculationID != currentCirculationID && currentCirculationID == ObjectOfInterestType.Varuna_Boss_Floor_3);

		if (floorUpdateToFloor2 || floorUpdateToFloor3) //Logic for confirming an upper floor!
		{
			outerCirculationWaypointsLeftBeforeGoingIn = 0;
			if(waypointHandlerIsCenter)
            {
				// At an OUTER waypoint, the outer gateway is taken only if it leads to a handler
				// with a higher InterestID (compared as ints). Otherwise the inner gateway is
				// taken when the current handler already belongs to the target floor.
				if (waypoint.IsValidGateway(Waypoint.WayPointID.VARUNA_BOSS_OUTER) && (int)waypoint.gateway.waypointHandler.InterestID > (int)waypointHandler.InterestID)
                {
					SetNewClosestWaypoint(waypoint.gateway);
					waypointHandler = closest.waypointHandler;
					handled = true;
				}
				else if (waypoint.IsValidGateway(Waypoint.WayPointID.VARUNA_BOSS_INNER) && WaypointHandlerToFloor(waypointHandler.InterestID) == currentCirculationID)
                {
					SetNewClosestWaypoint(waypoint.gateway);
					waypointHandler = closest.waypointHandler;
					handled = true;
				}
			}
			else if (waypoint.IsValidGateway(Waypoint.WayPointID.VARUNA_BOSS_OUTER))
            {
				SetNewClosestWaypoint(waypoint.gateway);
				waypointHandler = closest.waypointHandler;
				handled = true;
			}
		}
        else
        {
			// With outer waypoints left, any non-inner waypoint counts one down. An inner waypoint
			// instead sends the boss back out through its outer gateway.
			if (outerCirculationWaypointsLeftBeforeGoingIn > 0)
			{
				if (waypointHandlerIsOnInnerFloor) //In component way
				{
					if (waypoint.IsValidGateway(Waypoint.WayPointID.VARUNA_BOSS_OUTER))
					{
						SetNewClosestWaypoint(waypoint.gateway);
						waypointHandler = closest.waypointHandler;
						handled = true;
					}
				}
				else
				{
					outerCirculationWaypointsLeftBeforeGoingIn -= 1;
				}
			}

			// The boss goes inward only from an OUTER waypoint with a valid inner gateway, once
			// the count is used up.
			if (waypointHandlerIsCenter && outerCirculationWaypointsLeftBeforeGoingIn <= 0 && waypoint.IsValidGateway(Waypoint.WayPointID.VARUNA_BOSS_INNER))
			{
				SetNewClosestWaypoint(waypoint.gateway);
				waypointHandler = closest.waypointHandler;
				handled = true;
			}
		}

		// With no gateway chosen, the boss follows its ring in the current direction.
		if(!handled)
        {
			if (reverseWaypointMovementDirection)
			{
				SetNewClosestWaypoint(waypoint.previous);
			}
			else
			{
				SetNewClosestWaypoint(waypoint.next);
			}
		}
	}

	public void TeleportToNewFloor(ObjectOfInterestType floor)
    {
		// Any floor other than 2 or 3 falls back to floor one.
		WaypointHandler newHandler = bossStateMachine.helperScript.waypointHandlerFloorOne;
		if (floor == ObjectOfInterestType.Varuna_Boss_Floor_2)
		{
			newHandler = bossStateMachine.helperScript.waypointHandlerFloorTwo;
		}
			
		if (floor == ObjectOfInterestType.Varuna_Boss_Floor_3)
		{
			newHandler = bossStateMachine.helperScript.waypointHandlerFloorThree;
		}
			
		// Snaps to the first waypoint of the chosen handler and places the boss on it.
		SetNewClosestWaypoint(newHandler.waypoints[0]); //Okay with teleportation, since its used only on start
		waypointHandler = newHandler;

		bossStateMachine.transform.position = newHandler.waypoints[0].transform.position;

		Debug.Log("Teleported boss to floor " + floor);
	}

	private static ObjectOfInterestType WaypointHandlerToFloor(ObjectOfInterestType wayPointID)
	{
		switch (wayPointID)
		{
			case ObjectOfInterestType.Varuna_Boss_WaypointHandler_1:
				return ObjectOfInterestType.Varuna_Boss_Floor_1;
			case ObjectOfInterestType.Varuna_Boss_WaypointHandler_2:
				return ObjectOfInterestType.Varuna_Boss_Floor_2;
			case ObjectOfInterestType.Varuna_Boss_WaypointHandler_3:
				return ObjectOfInterestType.Varuna_Boss_Floor_3;
			// Unknown handler IDs map to floor 1.
			default: return ObjectOfInterestType.Varuna_Boss_Floor_1;
		}
	}

    protected override void OnLocalGateWayUse(Waypoint from, Waypoint to)
    {
        base.OnLocalGateWayUse(from, to);
		// This runs on every peer; only the host removes the blockage below.
		bossStateMachine.SetBossAsGateWay(true, to);

		//Deletes the blockage
		if (Raft_Network.IsHost)
		{
			
			Vector3 dirTowards = (to.transform.position - from.transform.position).normalized;
			float radius = 1.2f;
			// A 1.2-radius sweep covers the full span between the two gateway waypoints and
			// collects all obstruction hits, ignoring triggers.
			RaycastHit[] hitInfo = Physics.SphereCastAll(from.transform.position, radius, dirTowards, Vector3.Distance(from.transform.position, to.transform.position), (int)LayerMasks.MASK_Obstruction, QueryTriggerInteraction.Ignore);

			bool hitFound = false;
			if (hitInfo.Length > 0)
            {
            	foreach (RaycastHit hit in hitInfo)
				{
					// Only the first hit tagged as a boss wall is destroyed.
					if (hit.collider != null && hit.transform.tag == "Varuna_Boss_Wall")
					{
						hitFound = true;
						CoroutineManager.Singleton.StartCoroutine(DestroyWall(hit.collider.GetComponent<QuestInteractable_VarunaBoss_Wall>(), gateWayDestuctionDelay));
						break;
					}
				}
			}

			// The Charging animation plays only when a wall is being broken through.
			bossStateMachine.animController.SetBool("Charging", hitFound);

		}
	} 

	private IEnumerator DestroyWall(QuestInteractable_VarunaBoss_Wall wall, float waitTime)
    {
		// Waits gateWayDestuctionDelay, then sets the see-player cooldown before the wall reacts
		// to the boss.
		yield return new WaitForSeconds(waitTime);
		bossStateMachine.seePlayer_component.SetCooldownTimeStamp(seePlayerCooldownOnDestroyWall);
		wall.BossInteract(bossStateMachine);
	}
}
