/*
 * Shark death state: it triggers the "Dead" animation, stops the bite, take-damage, idle and
 * splash sounds and the splash and wood particles, and turns on the pickup collider of the shark's
 * network behaviour.
 */
#nullable disable
using UnityEngine;

public class AI_State_Dead_Shark : AI_State_Dead
{
    AI_StateMachine_Shark sharkStateMachine;

    protected override void Start()
    {
        base.Start();
        sharkStateMachine = (AI_StateMachine_Shark)stateMachine;
    }

    public override void EnterState()
    {
        base.EnterState();
        // Recast here because EnterState can run before Start.
        if (sharkStateMachine == null) sharkStateMachine = (AI_StateMachine_Shark)stateMachine;

        if (sharkStateMachine.animController != null)
        {
            sharkStateMachine.animController.SetTrigger("Dead");
        }

        //Shark sliding sound isnt stopping any other way. Dirty fix
        sharkStateMachine.newBiteSound.Stop();

        sharkStateMachine.StopParticleWaterSplash();
        sharkStateMachine.StopParticleWood();

        sharkStateMachine.soundemitter_takeDamage.Stop();
        sharkStateMachine.soundemitter_idle.Stop();
        sharkStateMachine.soundemitter_splash.Stop();

        sharkStateMachine.networkBehaviour.pickupItemChanneling.SetPickupColliderState(true);
    }
}
