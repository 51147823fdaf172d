/*
 * Shark variant of the bait-biting state. Start caches the state machine cast to the shark type,
 * and ExitState just defers to the base.
 */
#nullable disable
using UnityEngine;
using UnityEngine.Analytics;

public class AI_State_BiteBait_Shark : AI_State_BiteBait
{
    AI_StateMachine_Shark statemachineShark;

    protected override void Start()
    {
        base.Start();
        statemachineShark = (AI_StateMachine_Shark)stateMachine;
    }


    public override void ExitState()
    {
        base.ExitState();
    }
}
