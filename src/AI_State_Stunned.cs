/*
 * Holds the AI still for stunDuration. Entry resets the timer, eases speed toward zero, saves the
 * movement type and disables movement. The host counts time and switches to unStunnedState, and
 * exit restores the saved movement type.
 */
using UnityEngine;
public class AI_State_Stunned : AI_State
{
	[SerializeField] private float stunDuration = 2;
    [SerializeField] private AI_State unStunnedState;
    private float stunChannel;
    private MovementType prevMovementType;

    public override void EnterState()
    {
        base.EnterState();
        ResetState();

        this.stateMachine.movement.ChangeMovementSpeedTowards(0, 1);

        prevMovementType = this.stateMachine.movement.MovementType;
        this.stateMachine.movement.SetMovementType(MovementType.None);
    }

    public override void ExitState()
    {
        this.stateMachine.movement.SetMovementType(prevMovementType);
        base.ExitState();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (Raft_Network.IsHost)
		{
			stunChannel += Time.deltaTime;

			if(stunChannel >= stunDuration)
			{
				// Zeroed again so a later stun starts fresh.
				ResetState(); 
                this.stateMachine.ChangeState(unStunnedState);
            }

        }
	}

    private void ResetState()
	{
		stunChannel = 0f;
	}
	
}
