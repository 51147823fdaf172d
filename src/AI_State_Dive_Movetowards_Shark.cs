/*
 * Shark movement toward a destination point, chosen by the base class, that switches to
 * destinationState on arrival. SetDestinationState lets other code choose that state.
 */
using UnityEngine;

public class AI_State_Dive_Movetowards_Shark : AI_State_Movetowards_Destination
{
    AI_StateMachine_Shark sharkStateMachine;
    public AI_State destinationState;

    public override void EnterState()
    {
        // Cast before base.EnterState, so the shark machine is already available to anything the
        // base calls during entry.
        sharkStateMachine = (AI_StateMachine_Shark)stateMachine;
        base.EnterState();
    }


    protected override void MoveTowardsDestinationPoint()
    {
        base.MoveTowardsDestinationPoint();
        // Steers with GoldenRuleMovement toward the destination after the base movement step, at
        // normal speed.
        sharkStateMachine.movement.GoldenRuleMovement(destinationPoint, sharkStateMachine.rigid, stateMachine.movement.MovementSpeed);
    }

    public override void UpdateState()
    {      
        base.UpdateState();
        MoveTowardsDestinationPoint();
        if (IsInRangeOfDestinationPoint())
        {
            sharkStateMachine.ChangeState(destinationState);
        }
    }

    public void SetDestinationState(AI_State state)
    {
        destinationState = state;
    }
}
