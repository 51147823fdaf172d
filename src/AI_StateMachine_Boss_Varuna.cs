/*
 * Drives the Varuna boss across three floors of waypoint circulation. Events from
 * waypointCirculation switch speeds between gateway and circulation values and turn player
 * sighting on for inner waypoints and off for outer ones. Each update works out the current floor
 * from which quest pillars are at their last state. While in the start state, it teleports the
 * boss to that floor when its waypoint handler is on a higher-numbered one. Area zones found in
 * Start decide which players it may target or charge, and death finishes the boss quest on the
 * host.
 */
using UnityEngine;
using FMODUnity;


public class AI_StateMachine_Boss_Varuna : AI_StateMachine_Animal
{
    public Network_Player enemyTarget;

    public int outerWaypointMovementMultiplier = 3;
    public float outerWaypointRotationMultiplier = 2.5f;
    public float maxChargeCooldown = 10f;

    public AI_State_VarunaBoss_Waypoint_Circulation waypointCirculation;
    public AI_Component_SeePlayerSwitchState seePlayer_component;

    [SerializeField]
    private SO_CameraShaker cameraShake_Data;

    public AreaZone bossArea_Level_1;
    public AreaZone bossArea_Level_2;
    public AreaZone bossArea_Level_3;

    public AreaZone playerTargeting_areaZone;
    public AreaZone PlayerTargetingZone
    {
        get
        {
            return playerTargeting_areaZone;
        }
    }

    public Collider bodyCollider;

    public AI_State waitForQuestState;
    private ScreenEffectManager screenEffectManager;

    [HideInInspector()]
    public VarunaBossHelperScript helperScript;

    public override void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so the handlers are in place before Start
        // runs.
        base.Awake();
        waypointCirculation.OnNewWaypointTarget += NewWaypointTarget;
        waypointCirculation.OnWaypointTraversed += OnTraverseWaypoint;
    }
    public override void Start()
    {
        base.Start();
        // Only the host keeps AI_Movement_Lean running.
        if (!Raft_Network.IsHost)
            GetComponent<AI_Movement_Lean>().enabled = false;

        // Floor zones and the helper are looked up by object-of-interest type, so those objects
        // must already be registered with ObjectManager when the boss starts.
        bossArea_Level_1 = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Varuna_Boss_Floor_1).GetComponentInChildren<AreaZone>(true);
        bossArea_Level_2 = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Varuna_Boss_Floor_2).GetComponentInChildren<AreaZone>(true);
        bossArea_Level_3 = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Varuna_Boss_Floor_3).GetComponentInChildren<AreaZone>(true);
        helperScript = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Varuna_Boss_HelperScript).GetComponent<VarunaBossHelperScript>();
        FetchPlayerTargettingZone();

        screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
    }

    public override void OnDestroy()
    {
        waypointCirculation.OnNewWaypointTarget -= NewWaypointTarget;
        waypointCirculation.OnWaypointTraversed -= OnTraverseWaypoint;
        base.OnDestroy();
    }


    public void SetBossAsGateWay(bool value, Waypoint target)
    {
        // true moves toward the gateway speeds; false clears the Charging flag and returns to
        // circulation speeds, scaled up for an outer target: with a circulation speed of 4 the
        // target becomes 12, and rotation is multiplied by 2.5.
        if (value)
        {
            movement.LerpMovementSpeedTowards(waypointCirculation.gatewayMovementSpeed, waypointCirculation.movementLerpTime, movement.MovementSpeed);
            movement.LerpRotationSpeedTowards(waypointCirculation.gatewayRotationSpeed, waypointCirculation.rotationLerpTime, movement.RotationSpeed);
        }
        else
        {
            animController.SetBool("Charging", false);

            if (target != null && target.waypointID == Waypoint.WayPointID.VARUNA_BOSS_OUTER)
            {
                movement.LerpMovementSpeedTowards(waypointCirculation.movementCirculationSpeed * outerWaypointMovementMultiplier, waypointCirculation.movementLerpTime, movement.MovementSpeed);
                movement.LerpRotationSpeedTowards(waypointCirculation.movementRotationSpeed * outerWaypointRotationMultiplier, waypointCirculation.rotationLerpTime, movement.RotationSpeed);
            }
            else
            {
                movement.LerpMovementSpeedTowards(waypointCirculation.movementCirculationSpeed, waypointCirculation.movementLerpTime, movement.MovementSpeed);
                movement.LerpRotationSpeedTowards(waypointCirculation.movementRotationSpeed, waypointCirculation.rotationLerpTime, movement.RotationSpeed);
            }
        }
    }
    public void NewWaypointTarget(Waypoint waypoint)
    {
        // Inner waypoints enable the see-player component and outer ones disable it; any other
        // waypoint ID leaves it as is.
        if (waypoint.waypointID == Waypoint.WayPointID.VARUNA_BOSS_INNER)
            SetBossAsInnerCirculation();
        else if (waypoint.waypointID == Waypoint.WayPointID.VARUNA_BOSS_OUTER)
            SetBossAsOuterCirculation();
    }
    public void OnTraverseWaypoint(Waypoint from, Waypoint to)
    {
        // Finishing a traversal always ends gateway mode, with speeds chosen from the destination
        // waypoint.
        SetBossAsGateWay(false, to);
    }

    public void SetBossAsInnerCirculation()
    {
        seePlayer_component.SetEnabledSafe(true);
    }
    public void SetBossAsOuterCirculation()
    {
        seePlayer_component.SetEnabledSafe(false);
    }

    public MovementDeltaTracker GetEnemyTargetDeltaTracker()
    {
        if (enemyTarget != null)
        {
            return enemyTarget.GetComponent<MovementDeltaTracker>();
        }
        return null;
    }

    public override RGD_StateMachine GetStateMachineData()
    {
        return new RGD_StateMachine_VarunaBoss(this);
    }

    public bool CanChargePlayer(Network_Player player)
    {
        if (player == null)
            return false;

        // The area checked follows the boss's current floor; a positive normalized distance from
        // that floor's zone allows a charge, and any other circulation ID returns false.
        ObjectOfInterestType playerCirculation = waypointCirculation.currentCirculationID;
        switch (playerCirculation)
        {
            case ObjectOfInterestType.Varuna_Boss_Floor_1:
                if (bossArea_Level_1.GetNormalizedDistanceToPoint(player.transform.position) > 0)
                    return true;
                break;
            case ObjectOfInterestType.Varuna_Boss_Floor_2:
                if (bossArea_Level_2.GetNormalizedDistanceToPoint(player.transform.position) > 0)
                    return true;
                break;
            case ObjectOfInterestType.Varuna_Boss_Floor_3:
                if (bossArea_Level_3.GetNormalizedDistanceToPoint(player.transform.position) > 0)
                    return true;
                break;
        }

        return false;
    }

    public void FetchPlayerTargettingZone()
    {
        playerTargeting_areaZone = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Varuna_Boss_AreaZone_AllowedTarget).GetComponentInChildren<AreaZone>(true);
    }
    public bool PlayerIsInBossTargetingArea(Network_Player player)
    {
        // The zone is fetched again if missing, and a still-missing zone means no player can be
        // targeted.
        if (PlayerTargetingZone == null)
        {
            FetchPlayerTargettingZone();
        }
        if (PlayerTargetingZone == null)
        {
            return false;
        }


        if (PlayerTargetingZone.GetNormalizedDistanceToPoint(player.transform.position) > 0)
        {
            return true;
        }

        return false;
    }

    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();
        // Floor tracking pauses while dead, decaying or waiting for the quest.
        if (currentState == decayState || currentState == deadState || currentState == waitForQuestState)
            return;

        UpdatePlayerPositioningInBoundsOfRegions();
    }

    protected override void OnDeath(EntityType damageType)
    {
        // Unlike the base, the kill counts toward achievements whatever the damage type, and the
        // body collider is turned off.
        AchievementHandler.AddEntityKillByType(networkBehaviour.behaviourType);

        RuntimeManager.PlayOneShotSafe(eventRef_die, transform.position);
        if (bodyCollider != null)
            bodyCollider.enabled = false;

        if (Raft_Network.IsHost)
        {
            // Only the host finishes the quest, through an RPC.
            QuestProgressTracker.FinishQuestRPC(QuestType.VarunaBossKilled);
        }
    }

    void UpdatePlayerPositioningInBoundsOfRegions()
    {
        // While moving from an outer waypoint toward an inner one, the floor is left unchanged.
        if (waypointCirculation.previous != null && waypointCirculation.previous.waypointID == Waypoint.WayPointID.VARUNA_BOSS_OUTER &&
            waypointCirculation.closest != null && waypointCirculation.closest.waypointID == Waypoint.WayPointID.VARUNA_BOSS_INNER)
            return;

        bool firstFloorPillarActive = false;
        bool secondFloorPillarActive = false;

        foreach(QuestEventBase element in helperScript.floorOnePillars)
        {
            if (element.IsAtMaxStateIndex)
            {
                firstFloorPillarActive = true;
                break;
            }
        }

        foreach(QuestEventBase element in helperScript.floorTwoPillars)
        {
            if(element.IsAtMaxStateIndex)
            {
                secondFloorPillarActive = true;
                break;
            }
        }

        // No active pillar gives floor 1, a first-floor pillar alone gives floor 2, and both give
        // floor 3; a second-floor pillar without a first-floor one matches no branch and keeps the
        // current floor.
        if (!firstFloorPillarActive && !secondFloorPillarActive)
        {
            waypointCirculation.currentCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_1;
        }
        else if (firstFloorPillarActive && !secondFloorPillarActive)
        {
            waypointCirculation.currentCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_2;
        }
        else if (firstFloorPillarActive && secondFloorPillarActive)
        {
            waypointCirculation.currentCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_3;
        }

        // Only in the start state is the boss moved: a handler on floor 3 with floor 1 or 2
        // computed, or on floor 2 with floor 1 computed, teleports it to the computed floor, so a
        // higher floor is never reached this way.
        if(currentState == startState)
        {
            ObjectOfInterestType circulationWaypointType = waypointCirculation.waypointHandler.InterestID;
            ObjectOfInterestType updatedCirculationType = waypointCirculation.currentCirculationID;

            if ((circulationWaypointType == ObjectOfInterestType.Varuna_Boss_WaypointHandler_3 && (updatedCirculationType == ObjectOfInterestType.Varuna_Boss_Floor_1 || updatedCirculationType == ObjectOfInterestType.Varuna_Boss_Floor_2)) ||
                (circulationWaypointType == ObjectOfInterestType.Varuna_Boss_WaypointHandler_2 && updatedCirculationType == ObjectOfInterestType.Varuna_Boss_Floor_1))
            {
                waypointCirculation.TeleportToNewFloor(updatedCirculationType);
            }
        }
    }
    public void HitSolidWithChargeFeedback()
    {
        screenEffectManager.ShakeCamera(cameraShake_Data, transform.position, 25f);
    }
}
