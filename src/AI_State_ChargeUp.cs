/*
 * Channels a charge for a random time before moving to chargeChannelDoneState. Entering resets the
 * timer, rolls a duration between the min and max, and plays the start sound. On the host, each
 * update advances the timer and ramps currentSpeed, and reaching the duration calls
 * ChargeFinished. The timer, finish and state change steps are virtual so subclasses can gate
 * them.
 */
using System;
using UnityEngine;

public class AI_State_ChargeUp : AI_State
{
	[SerializeField]
	private float originChargeTimeMax = 2f;

	[SerializeField]
	private float originChargeTimeMin = 1f;

	private float originChargeTime;

	private float chargeTime;

	[SerializeField]
	[Space(10)]
	protected AI_State chargeChannelDoneState;

	protected Vector3 currentTargetPostion;

	protected bool chargeStarted;

	protected float currentSpeed;

	[SerializeField]
	[FMODUnity.EventRef]
	private string eventRef_startCharge;

	/// <summary>
	/// Clamped, so readers get 0 to 1 even after the timer passes the duration.
	/// </summary>
	public float NormalizedChargeTime => Mathf.Clamp01(chargeTime / originChargeTime);

	public Vector3 CurrentTargetPosition => currentTargetPostion;


	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}


	public override void EnterState()
	{
		base.EnterState();
		ResetState();
		StartCharge();
	}


	public override void ExitState()
	{
		base.ExitState();
	}


	public override void UpdateState()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}

		base.UpdateState();
		ChannelCharge();
	}


	public virtual void ResetState()
	{
		chargeTime = 0f;
		chargeStarted = false;
		originChargeTime = UnityEngine.Random.Range(originChargeTimeMin, originChargeTimeMax);
	}


    protected virtual void ChannelCharge()
    {
        if (!chargeStarted)
        {
            return;
        }

        // Computed before the timer advances, so it lags one frame. Example: a duration of 1.5
        // with 0.75 s elapsed gives half the default movement speed.
        currentSpeed = Mathf.Lerp(0f, stateMachine.movement.defaultMovementSpeed, chargeTime / originChargeTime);

        IncrementChannelTimer();

        if (chargeTime >= originChargeTime)
        {
			ChargeFinished();
		}
	}

	protected virtual void IncrementChannelTimer()
    {
		chargeTime += Time.deltaTime;
	}


	protected virtual void ChargeFinished()
    {
		chargeStarted = false;
		ChangeToChargeChannelFinishedState();
	}


	protected virtual void ChangeToChargeChannelFinishedState()
    {
		stateMachine.ChangeState(chargeChannelDoneState);
	}


	private void StartCharge()
    {
		chargeStarted = true;
		FMODUnity.RuntimeManager.PlayOneShotAttachedSafe(eventRef_startCharge, stateMachine.gameObject);
	}
}
