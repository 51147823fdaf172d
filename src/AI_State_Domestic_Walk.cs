/*
 * Makes a domestic animal wander, driven by the host. While on raft ground it walks in a random
 * direction relative to its own facing. Off raft ground it heads for the nearest walkable floor
 * block, found once and cached. After a random delay from switchDirectionInterval it picks a new
 * direction, and at that moment has waitChance percent odds of switching to the wait state.
 */
using System;
using UnityEngine;

public class AI_State_Domestic_Walk : AI_State
{
    [SerializeField] private MovementType movementType = MovementType.NavmeshAgent;
    [SerializeField] private float targetMovementSpeed = 1f;
    [SerializeField] private Interval_Float switchDirectionInterval;

    [Tooltip("Can be null")]
    [SerializeField] private AI_State_Wait waitState;
    [Range(0f, 100f)]
    [SerializeField] private float waitChance;

    private float switchDirectionTimer;
    private float switchDirectionDelay;
    private Vector3 currentDirection = Vector3.zero;
    private Block closestFloorBlock = null;
    /// <summary>
    /// Filled by ClosestWalkableFloorToPosition through its ref argument, next to
    /// closestFloorBlock.
    /// </summary>
    private bool closestFloorIsHalfFloor = false;

    /// <summary>
    /// Returns true when a wait state is assigned.
    /// </summary>
    private bool WaitStateNull()
    {
        return waitState != null;
    }


    public override void EnterState()
    {
        base.EnterState();

        stateMachine.movement.SetMovementType(movementType);

        if(Raft_Network.IsHost)
        {
            closestFloorBlock = null;
            switchDirectionTimer = 0;
            switchDirectionDelay = switchDirectionInterval.GetRandomValue();
            currentDirection = GetRandomDirection();
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (Raft_Network.IsHost)
        {
            stateMachine.movement.ChangeMovementSpeedTowards(targetMovementSpeed, 5f);
            if (stateMachine.movement.hasRaftGroundUnderneath)
            {
                // Clearing the cache forces a fresh floor search the next time the animal leaves
                // raft ground.
                closestFloorBlock = null;
                stateMachine.movement.MoveDirection_CharacterController(currentDirection, stateMachine.movement.MovementSpeed);
            }
            else
            {
                if (closestFloorBlock == null)
                {
                    // Searched only while no block is cached, so one lookup serves the whole time
                    // the animal is off the raft.
                    closestFloorBlock = BlockCreator.ClosestWalkableFloorToPosition(stateMachine.transform.position, true, ref closestFloorIsHalfFloor);

                }
                if (closestFloorBlock != null)
                {
                    Vector3 targetPos = closestFloorBlock.transform.position;
                    if (closestFloorIsHalfFloor)
                    {
                        // For half floors the aim point is raised 1.21 units along the block's up
                        // axis.
                        targetPos = closestFloorBlock.transform.position + (closestFloorBlock.transform.up * 1.21f);
                    }

                    currentDirection = targetPos- stateMachine.transform.position;
                    stateMachine.movement.MoveDirection_CharacterController(currentDirection, stateMachine.movement.MovementSpeed);
                }
            }

            // The timer keeps running while the animal heads for floor, so a new random direction
            // can replace the floor direction. The floor direction is recomputed on the next frame
            // while the animal is still off the raft.
            switchDirectionTimer += Time.deltaTime;
            if (switchDirectionTimer >= switchDirectionDelay)
            {
                switchDirectionTimer = 0f;
                switchDirectionDelay = switchDirectionInterval.GetRandomValue();
                currentDirection = GetRandomDirection();

                if (waitState != null)
                {
                    // For example, waitChance 25 gives a one-in-four chance of waiting each time
                    // the direction changes.
                    if (UnityEngine.Random.Range(0f, 100f) < waitChance)
                    {
                        stateMachine.ChangeState(waitState);
                    }
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (closestFloorBlock != null)
        {
            Vector3 targetPos = closestFloorBlock.transform.position;
            if (closestFloorIsHalfFloor)
            {
                targetPos = closestFloorBlock.transform.position + (closestFloorBlock.transform.up * 1.21f);
            }
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(targetPos, 0.1f);
            Gizmos.DrawLine(stateMachine.transform.position, targetPos);
        }
    }


    private Vector3 GetRandomDirection()
    {
        // Local x and z are each drawn from -1 to 1 with y left at 0, then turned into world
        // space. The result is relative to the animal's facing and is not normalized, so its
        // length can reach about 1.41.
        Vector3 localNewDir = new Vector3();
        localNewDir.x = UnityEngine.Random.Range(-1f, 1f);
        localNewDir.z = UnityEngine.Random.Range(-1f, 1f);
        Vector3 direction = stateMachine.transform.TransformDirection(localNewDir);
        return direction;
    }
}
