/*
 * Boar animal with a fearless mode that swaps its damage squeal for a quieter sound and keeps it
 * out of the damage-taken state. Fearlessness holds while the stack count is above zero, and
 * otherwise falls back to a flag set through SetIsCurrentlyFearless.
 */
using UnityEngine;
using FMODUnity;

public class AI_StateMachine_Boar : AI_StateMachine_Animal
{
    private Vector3 _chargeDirection = Vector3.zero;
    public Vector3 ChargeDirection
    {
        get
        {
            return _chargeDirection;
        }
        set
        {
            _chargeDirection = value;
        }
    }

    private bool _isCurrentlyFearless;
    private int currentFearlessStacks = 0;
    /// <summary>
    /// Stacks override the flag: with stacks at 2, two ModifyFearlessStacks(-1) calls bring them to
    /// 0 and the flag decides again; negative counts also defer to the flag.
    /// </summary>
    public bool IsCurrentlyFearless
    {
        get
        {
            if (currentFearlessStacks > 0)
                return true;
            return _isCurrentlyFearless;
        }
    }
    public AttachPlayer attachPlayer;
    public AI_State defaultState;
    public Network_Player enemyTarget;

    [EventRef]
    public string eventRef_ChargeLoad, eventRef_ChargeUpDone, eventRef_Charge, eventRef_ChargeHit, eventRef_HitWall, eventRef_takeDamageNoSqueal;

    public override void Start()
    {
        base.Start();
        // The footstep material is set once here, and Animation_Footstep is overridden to skip the
        // base class's per-step ground material update.
        eventRef_footStep.SetParameter("material", 2);
    }

    protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        if (currentState != deadState && currentState != decayState)
            base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);
    }
    void Animation_ChargeLoad()
    {
        RuntimeManager.PlayOneShotSafe(eventRef_ChargeLoad, transform.position);
    }
    protected override void Animation_Footstep()
    {
        eventRef_footStep.Play();
    }

    public bool IsStillAlive()
    {
        return currentState != deadState && !networkBehaviour.networkEntity.IsDead;
    }
    protected override void Animation_Damage(float damage)
    {
        if (IsCurrentlyFearless)
        {
            RuntimeManager.PlayOneShotSafe(eventRef_takeDamageNoSqueal, transform.position);
        }
        else
            base.Animation_Damage(damage);
    }
    protected override void OnSwitchDamageTakenState()
    {
        if(!IsCurrentlyFearless)
            base.OnSwitchDamageTakenState();
    }

    public void SetIsCurrentlyFearless(bool value, int fearlessStacks = 0)
    {
        // Setting the flag also overwrites the stack count, resetting it to 0 when no count is
        // given.
        _isCurrentlyFearless = value;
        SetFearlessStacks(fearlessStacks);
    }
    public void SetFearlessStacks(int stacks)
    {
        currentFearlessStacks = stacks;
    }
    public void ModifyFearlessStacks(int stacks)
    {
        currentFearlessStacks += stacks;
    }
}
