/*
 * While active, advances a revive timer and changes to doneRevivingState once the timer passes its
 * cooldown. Entering enables the pickup collider and its object, and exiting disables them again.
 * Every exit refills health to its maximum, even when the state is left before the timer
 * completes.
 */
using UnityEngine;

public class AI_State_Revive : AI_State
{
    [SerializeField] public TimerEventer reviveTimer;
    public AI_State doneRevivingState;
    public Collider pickupColliderToReset;
    private AI_StateMachine_Animal stateMachine_Animal;

    protected override void Awake()
    {
        base.Awake();

        // OnRevive reads the health stat through this cast, so the owning machine must be an
        // AI_StateMachine_Animal.
        this.stateMachine_Animal = this.stateMachine as AI_StateMachine_Animal;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        reviveTimer.DoUpdate(Time.deltaTime, false);
        if (reviveTimer.IsTimeBeyondCooldown())
        {
            this.stateMachine.ChangeState(doneRevivingState);
            // The reset follows the change so the next entry starts from zero.
            reviveTimer.ResetTimer();
        }
    }

    public override void EnterState()
    {
        base.EnterState();

        if (this.pickupColliderToReset != null)
        {
            this.pickupColliderToReset.enabled = true;
            this.pickupColliderToReset.gameObject.SetActiveSafe(true);
        }
    }

    public override void ExitState()
    {
        OnRevive();

        if (pickupColliderToReset != null)
        {
            this.pickupColliderToReset.enabled = false;
            this.pickupColliderToReset.gameObject.SetActiveSafe(false);
        }

        base.ExitState();
    }

    public void OnRevive()
    {
        var stat_Health = this.stateMachine_Animal.networkBehaviour.networkEntity.stat_health;
        stat_Health.Value = stat_Health.Max;
    }

    public override RGD_AI_State SaveState()
    {
        // Persists as an RGD_AI_Revive built from this state.
        return new RGD_AI_Revive(this);
    }
}
