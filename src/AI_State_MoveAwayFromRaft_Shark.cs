/*
 * Shark state that backs away from the direction it faces. On entry it sets a destination
 * backOffRange behind the shark and moves toward it each update. It switches to pointReachedState
 * once within reach or after maxStateDuration seconds, whichever comes first.
 */
using UnityEngine;

public class AI_State_MoveAwayFromRaft_Shark : AI_State_Movetowards_Destination
{
    public float maxStateDuration = 5f;
    public float backOffRange = 5f;
    public AI_State pointReachedState;

    private AI_StateMachine_Shark stateMachineShark;
    private float maxStateProgression = 0f;

    protected override void Start()
    {
        stateMachineShark = stateMachine as AI_StateMachine_Shark;

        base.Start();
    }

    public override void EnterState()
    {
        base.EnterState();

        maxStateProgression = 0f;
        // E.g. a shark at (0,0,10) facing +z with backOffRange 5 gets the destination (0,0,5).
        destinationPoint = stateMachineShark.transform.position - (stateMachineShark.transform.forward * backOffRange);
    }

    public override void ExitState()
    {
        base.ExitState();
    }

    public override void UpdateState()
    {
        base.UpdateState();
        MoveTowardsDestinationPoint();
    }

    protected override void MoveTowardsDestinationPoint()
    {
        base.MoveTowardsDestinationPoint();

        // Time counts only while this state updates and is reset on entry, so each visit gets the
        // full maxStateDuration.
        maxStateProgression += Time.deltaTime;
        stateMachine.movement.GoldenRuleMovement(destinationPoint, stateMachineShark.rigid, stateMachine.movement.MovementSpeed);

        if(maxStateProgression >= maxStateDuration || IsInRangeOfDestinationPoint())
            stateMachineShark.ChangeState(pointReachedState);
    }
}
