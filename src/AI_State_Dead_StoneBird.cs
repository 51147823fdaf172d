/*
 * Stone bird death state built on the ragdoll death. The host drops any carried stone where the
 * bird died, every peer hides the stone model, and the bird's leaning movement is turned off.
 */
using UnityEngine;

public class AI_State_Dead_StoneBird : AI_State_Dead_Ragdoll
{
    private AI_StateMachine_StoneBird stateMachineStoneBird;

    protected override void Awake()
    {
        base.Awake();

        stateMachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }
    public override void EnterState()
    {
        base.EnterState();

        if(Raft_Network.IsHost)
        {
            if (stateMachineStoneBird.dropStoneState.HasStone)
                stateMachineStoneBird.dropStoneState.DropStone(transform.position);
        }

        // Runs on all peers so clients hide the model too, even though only the host spawns the
        // falling stone here.
        stateMachineStoneBird.dropStoneState.SetStoneModelState(false);

        stateMachineStoneBird.GetComponent<AI_Movement_Lean>().enabled = false;
    }

}
