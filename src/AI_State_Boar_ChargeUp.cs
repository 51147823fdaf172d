/*
 * Extends a charge-up channel for the boar: while channelling it turns the model toward the enemy
 * target, and on exit it stores the model's forward as the boar's ChargeDirection. In lock-on mode
 * the channel timer is frozen, and turning continues, until the target first falls within the
 * angle margin. From then on the facing stays fixed. Without lock-on the boar keeps turning, and
 * ChargeFinished holds off until the target is within the margin.
 */
using UnityEngine;

public class AI_State_Boar_ChargeUp : AI_State_ChargeUp
{
    [SerializeField] private float chargeDirectionAngleMargin = 10;
    [SerializeField] private AI_Movement movement;
    [SerializeField] private float rotationSpeed = 10;

    [Space(10)]
    [SerializeField] private bool lockOnMode = true;
    [SerializeField] private bool isFearlessInState = true;
    [SerializeField] private bool ignoreYPositioning = true;

    private AI_StateMachine_Boar boarSM;
    /// <summary>
    /// Latches true once aligned and is cleared only by ResetState.
    /// </summary>
    private bool isLockedOn;

    protected override void Awake()
    {
        base.Awake();
        boarSM = stateMachine as AI_StateMachine_Boar;
    }

    public override void EnterState()
    {
        base.EnterState();
        if (isFearlessInState)
        {
            boarSM.SetIsCurrentlyFearless(true, 1);
        }
    }

    public override void ExitState()
    {
        base.ExitState();

        this.boarSM.ChargeDirection = movement.model.forward;

        FMODUnity.RuntimeManager.PlayOneShotSafe(boarSM.eventRef_ChargeUpDone, this.stateMachine.transform.position);

        if (isFearlessInState)
        {
            boarSM.SetIsCurrentlyFearless(false, 0);
        }
    }

    public override void ResetState()
    {
        base.ResetState();

        isLockedOn = false;
    }

    protected override void IncrementChannelTimer()
    {
        // In lock-on mode the channel time counts only from the moment of locking on.
        if (lockOnMode && !isLockedOn)
        {
            return;
        }
        base.IncrementChannelTimer();
    }

    protected override void ChannelCharge()
    {
        if (this.boarSM.enemyTarget == null)
        {
            this.boarSM.ChangeState(this.boarSM.defaultState);
            return;
        }

        base.ChannelCharge();

        // Once locked, returning here skips Look, so the facing no longer follows a moving target.
        if (lockOnMode)
        {
            if (IsInAngle(ignoreYPositioning))
            {
                this.isLockedOn = true;
            }

            if (isLockedOn)
            {
                return;
            }
        }

        // Holds a look-at position; flattening its height to the model's keeps the turn
        // horizontal.
        Vector3 dir = this.boarSM.enemyTarget.transform.position;
        if (ignoreYPositioning)
        {
            dir.y = this.movement.model.position.y;
        }
        this.movement.Look(this.movement.model, dir, this.rotationSpeed);
    }

    protected override void ChargeFinished()
    {
        // Lock-on mode always finishes; otherwise finishing is deferred on each call until the
        // target is within the margin.
        if (!lockOnMode && !IsInAngle(ignoreYPositioning))
        {
            return;
        }

        base.ChargeFinished();
    }


    private bool IsInAngle(bool ignoreY)
    {
        if (this.boarSM.enemyTarget == null)
        {
            return false;
        }

        Vector3 dirToEnemy;
        // Flattening both points to y = 0 keeps a height difference from widening the angle.
        if (ignoreY)
        {
            Vector3 enemyTargPoint = this.boarSM.enemyTarget.transform.position;
            enemyTargPoint.y = 0;

            Vector3 charePoint = this.movement.model.position;
            charePoint.y = 0;

            dirToEnemy = enemyTargPoint - charePoint;
        }
        else
        {
            dirToEnemy = this.boarSM.enemyTarget.transform.position - this.movement.model.position;
        }

        // For example, with a margin of 10 a target 45 degrees off the model's forward is not in
        // angle, while one 9 degrees off is.
        if (Vector3.Angle(dirToEnemy, this.movement.model.forward) < this.chargeDirectionAngleMargin)
        {
            return true;
        }

        return false;
    }

}
