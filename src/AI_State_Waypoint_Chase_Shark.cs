/*
 * Shark version of the chase that, on the host, takes its target from the shark machine's
 * targetToAttack. If none is set it searches for one, and falls back to the deep circling state if
 * the search finds nothing. It seeds the last known position with the target's position and shifts
 * that position along with the world.
 */
using UnityEngine;

public class AI_State_Waypoint_Chase_Shark : AI_State_Waypoint_Chase
{
    private AI_StateMachine_Shark stateMachineShark;

    protected override void Start()
    {
        stateMachineShark = stateMachine as AI_StateMachine_Shark;
    }

    protected override void Destroy()
    {
        base.Destroy();
    }

    public override void EnterState()
    {
        if (Raft_Network.IsHost)
        {
            base.EnterState();

            // The cast is repeated here in case EnterState runs before Start has filled the field.
            if (stateMachineShark == null)
                stateMachineShark = stateMachine as AI_StateMachine_Shark;

            if (stateMachineShark.targetToAttack == null)
                stateMachineShark.FindAndSetTargetToAttack();

            if(stateMachineShark.targetToAttack == null)
            {
                stateMachineShark.ChangeState(stateMachineShark.circulationDeepState);
                return;
            }

            chaseTarget = stateMachineShark.targetToAttack;
            lastKnownPlayerPosition = chaseTarget.transform.position;
        }
    }

    public override void OnWorldShift(Vector3 shift)
    {
        base.OnWorldShift(shift);

        // Keeps the remembered point in line with the world after a shift, matching the state
        // machine moving the shark by the same amount.
        lastKnownPlayerPosition -= shift;
    }
}
