/*
 * Host-only chase state that follows a player in water. Each update it keeps the current target
 * while it is a valid water target; otherwise it picks the closest water player within 100 units,
 * and gives up when none is found. With line of sight within visionRange it moves straight at the
 * player and remembers that spot; without it, it heads for the last remembered spot. Reaching the
 * player within distanceRequiredToReach passes the player to StateReachTarget. Reaching the
 * remembered spot switches to StateReachWaypoint.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Networking;

public class AI_State_Waypoint_Chase : AI_State
{
    public float visionRange = 25f;
    public float distanceRequiredToReach = 2f;
    
    public Network_Player chaseTarget;
    public LayerMask obstructionMask;
    public AI_State StateReachWaypoint;
    public AI_State StateReachTarget;
    public AI_State StateGiveUpChase;
    protected Vector3 lastKnownPlayerPosition;
    /// <summary>
    /// Set on every AttemptChase; true only while the target is within visionRange and not blocked
    /// by obstructionMask.
    /// </summary>
    protected bool hasVisionToTarget = false;

    public override void EnterState()
    {
        base.EnterState();
    }

    public override void UpdateState()
    {
        if (!Raft_Network.IsHost)
            return;

        base.UpdateState();

        if (Helper.IsValidWaterTarget(chaseTarget))
            AttemptChase();
        else
            chaseTarget = Helper.ClosestPlayerInWaterToPoint(transform.position, 100f, false); //Find new target

        if (chaseTarget == null)
        {
            stateMachine.ChangeState(StateGiveUpChase);
            return;
        }

        CheckDistanceConditions();
    }

    public override void OnStateChange<T>(params T[] parameters)
    {
        base.OnStateChange(parameters);

        // Only a Network_Player first parameter sets the target; other types leave chaseTarget as
        // it was.
        if (parameters[0] is Network_Player)
            chaseTarget = parameters[0] as Network_Player;
    }

    private void CheckDistanceConditions()
    {
        if (chaseTarget == null)
            return;

        if (Vector3.Distance(stateMachine.transform.position, chaseTarget.transform.position) <= distanceRequiredToReach)
        {
            // The target is passed on as a parameter so the next state receives it through
            // OnStateChange.
            stateMachine.ChangeState<Network_Player>(StateReachTarget, chaseTarget);
            return;
        }

        if (StateReachWaypoint != null)
        {
            if (Vector3.Distance(stateMachine.transform.position, lastKnownPlayerPosition) <= distanceRequiredToReach)
            {
                stateMachine.ChangeState(StateReachWaypoint);
                return;
            }
        }
    }

    private void AttemptChase()
    {
        hasVisionToTarget = Helper.HasClearVisionAndWithinRange(transform.position, chaseTarget.transform.position, obstructionMask, visionRange);

        if (hasVisionToTarget)
        {
            lastKnownPlayerPosition = chaseTarget.transform.position;
            MoveTowardsWaypoint(chaseTarget.transform.position);
        }
        else
        {
            // lastKnownPlayerPosition keeps its last stored value, or the default zero vector if
            // nothing has stored one yet.
            MoveTowardsWaypoint(lastKnownPlayerPosition);
        }
    }

    private void MoveTowardsWaypoint(Vector3 wayPointPos)
    {
        // Only the two listed movement types move the AI; with any other type it stays in place
        // while the distance checks still run.
        if (stateMachine.movement.MovementType == MovementType.Rigidbody_LookObstruction)
            stateMachine.movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, wayPointPos, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
        else if (stateMachine.movement.MovementType == MovementType.GoldenRule)
            stateMachine.movement.GoldenRuleMovement(wayPointPos, stateMachine.rigid, stateMachine.movement.MovementSpeed);


        if (Vector3.Distance(stateMachine.transform.position, wayPointPos) <= distanceRequiredToReach)
        {
            stateMachine.ChangeState(StateReachWaypoint);
        }
    }
}
