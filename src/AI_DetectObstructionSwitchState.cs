/*
 * On the host, while the state machine's current state is listed in castRayStates, it periodically
 * casts a ray or sphere. When the cast hits something on rayMask, it forces rayHitState.
 * ChangeState is called directly, so no AI_Component cooldown applies.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_DetectObstructionSwitchState : MonoBehaviour
{
    [SerializeField] AI_StateMachine stateMachine;
    [SerializeField] float rayLength = 10f;
    [SerializeField] Vector3 localRayDirection = Vector3.forward;

    [SerializeField] TimerEventer rayTimer;
    [SerializeField] LayerMask rayMask;
    [SerializeField] float rayRadius;
    [SerializeField] AI_State rayHitState;

    [SerializeField] List<AI_State> castRayStates;

    private void Update()
    {
        if (!Raft_Network.IsHost)
            return;

        if (stateMachine == null || rayHitState == null)
            return;

        if (castRayStates.Contains(stateMachine.currentState))
        {
            // Casting happens only on frames where the timer's DoUpdate reports true, not every
            // frame.
            if (rayTimer.DoUpdate(Time.deltaTime, true))
            {
                // The local direction is turned into world space by this transform's rotation, so
                // the cast follows the object's facing.
                Vector3 dir = transform.TransformDirection(localRayDirection);

                // A radius of zero or less uses a thin raycast. A positive radius sweeps a sphere,
                // which also catches obstacles beside the line.
                if (rayRadius <= 0)
                {
                    if (Physics.Raycast(transform.position, dir, rayLength, rayMask, QueryTriggerInteraction.UseGlobal))
                    {
                        stateMachine.ChangeState(rayHitState);
                    }
                }
                else
                {
                    if (Physics.SphereCast(transform.position, rayRadius, dir, out RaycastHit hit, rayLength, rayMask, QueryTriggerInteraction.UseGlobal))
                    {
                        stateMachine.ChangeState(rayHitState);
                    }
                }
            }
        }
    }
}
