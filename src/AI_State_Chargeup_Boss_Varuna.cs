/*
 * Runs the boss's charge-up channel on top of AI_State_ChargeUp. While channelling, it steers the
 * boss toward the player's position, predicted ahead if a movement tracker exists. In lock-on mode
 * the channel timer is held until the model faces the target within chargeDirectionAngleMargin,
 * and after that aiming and movement freeze. The charge-up is cancelled if the target is gone,
 * vision is lost during the first half, or the player leaves the boss area. Once the channel
 * finishes, the player is passed to chargeChannelDoneState only if the boss can charge them.
 */
using System;
using UnityEngine;

public class AI_State_Chargeup_Boss_Varuna : AI_State_ChargeUp
{
	public bool cancelIfNoVisionToPlayer = true;
	public AI_State_Charge chargeState;
	public AI_State cancelChargeUpState;

	[SerializeField]
	private float chargeDirectionAngleMargin = 10f;

	[SerializeField]
	private float rotationSpeed = 10f;

	[SerializeField]
	private float minValidDistanceToChargeTarget = 1f;

	[Space(10f)]
	[SerializeField]
	private bool lockOnMode = true;

	[SerializeField]
	private bool isFearlessInState = true;

	[SerializeField]
	private bool ignoreYPositioning = true;

	[SerializeField]
	private bool usesMovementPrediction = true;

	[SerializeField]
	private AI_Movement movement;
	/// <summary>
	/// Used here only as a presence check. The prediction itself is read through
	/// bossSM.GetEnemyTargetDeltaTracker.
	/// </summary>
	private MovementDeltaTracker playerMovementPredictor;
	private AI_StateMachine_Boss_Varuna bossSM;
	/// <summary>
	/// Set the first time the model faces the target within the margin, and cleared only by
	/// ResetState.
	/// </summary>
	private bool isLockedOn = false;

	protected override void Awake()
	{
		base.Awake();
		// Null if the state machine is not the boss type, and every later bossSM access relies on
		// it.
		bossSM = stateMachine as AI_StateMachine_Boss_Varuna;
	}

	public override void EnterState()
	{
		base.EnterState();
		// Speed is captured at entry and used for all channel movement.
		currentSpeed = movement.MovementSpeed;
	}

	public override void ExitState()
	{
		base.ExitState();
	}

	public override void ResetState()
	{
		base.ResetState();
		isLockedOn = false;
	}

	public override void OnStateChange<T>(params T[] parameters)
	{
		base.OnStateChange<T>(parameters);
		Network_Player player = (Network_Player)(object)parameters[0];

		if (player != null)
		{
			bossSM.enemyTarget = player;
			playerMovementPredictor = player.GetComponent<MovementDeltaTracker>();
		}
		else
		{
			Debug.Log("Player should be assigned when entering this state, but was unable to do so :(");
		}
	}

	protected override void IncrementChannelTimer()
	{	
		//lets boss track player before charge up with lock on mode
		if (lockOnMode && !isLockedOn) return;
		base.IncrementChannelTimer();

	}

	protected override void ChannelCharge()
	{
		if (bossSM.enemyTarget == null) //No target, can happen if the player disconnects
		{
			bossSM.ChangeState(cancelChargeUpState);
			return;
		}

		base.ChannelCharge();
        #region Calculates destination point, looking a head with predicition if needbe
        if (lockOnMode)
        {
			if (IsInAngle(ignoreYPositioning))
            {
				isLockedOn = true;
            }

			// Once locked on, the method returns before retargeting, the cancel checks and
			// movement, so the boss holds its facing for the rest of the channel.
			if (isLockedOn) return;
		}

		if (usesMovementPrediction && playerMovementPredictor != null)
        {
			// The prediction argument scales with range. Example: 19 units away gives 19 / 3.8 =
			// 5.
			currentTargetPostion = bossSM.GetEnemyTargetDeltaTracker().GetApproximateTrackedTransformPositionWithDeltaMovement(Vector3.Distance(stateMachine.transform.position, bossSM.enemyTarget.transform.position) / 3.8f);
		}
        else
        {
			currentTargetPostion = bossSM.enemyTarget.transform.position;
		}
		#endregion

#region Movementcode
		//Movement towards target
		if (ignoreYPositioning)
		{
			// The target's height is matched to the model's so the steering stays level.
			currentTargetPostion.y = movement.model.position.y;
		}
		
		if(bossSM.enemyTarget != null) //Either target is dead, or connection dropped somehow?
        {
			bool cancelCharge = false;
			// Losing sight of the player cancels the charge-up only while NormalizedChargeTime is
			// below 0.5.
			if (cancelIfNoVisionToPlayer && this.NormalizedChargeTime < 0.5f && !Helper.HasVisionToPlayer(bossSM.enemyTarget, stateMachine.movement.model.position, false, false, UnityEngine.QueryTriggerInteraction.Ignore)) //Cancels charge if halfways in and lost vision
			{
				cancelCharge = true;
			}

			if (!bossSM.PlayerIsInBossTargetingArea(bossSM.enemyTarget)) //Cancels if player has left area somehow
            {
				cancelCharge = true;
			}

			if (cancelCharge)
			{
				chargeStarted = false;
				bossSM.ChangeState(cancelChargeUpState);
				// The next sighting-based attempt waits a random 1 to 3 seconds.
				bossSM.seePlayer_component.SetCooldownTimeStamp(UnityEngine.Random.Range(1f, 3f)); //Reusing the cooldown to use it after its too far away already
				return;
			}
		}

		movement.MoveLookObstruction_RigidBodyMove(stateMachine.transform, currentTargetPostion, currentSpeed, rotationSpeed, bossSM.rigid);
#endregion
	}

	protected override void ChargeFinished()
    {
		// Without lock-on, finishing is deferred while the model is both farther than
		// minValidDistanceToChargeTarget and not facing the target. Being close or being aligned
		// is enough. With lock-on, this check never blocks.
		if (!lockOnMode && Vector3.Distance(movement.model.position, currentTargetPostion) > minValidDistanceToChargeTarget && !IsInAngle(ignoreYPositioning))
        {
			return;
		}

		base.ChargeFinished();
		
		
	}

	protected override void ChangeToChargeChannelFinishedState()
	{	
		// Even a finished channel falls back to cancelChargeUpState if the boss state machine
		// rejects this target.
		if (bossSM.CanChargePlayer(bossSM.enemyTarget))
        {
			bossSM.ChangeState(chargeChannelDoneState, bossSM.enemyTarget);
		}
        else
        {
			bossSM.ChangeState(cancelChargeUpState);
		}
			
	}

	/// <summary>
	/// Checks whether the model's forward is within chargeDirectionAngleMargin of the direction to
	/// currentTargetPostion. With ignoreY, only the target and model positions are flattened;
	/// forward is not. Example: margin 10 and a target 6 degrees off gives true.
	/// </summary>
	private bool IsInAngle(bool ignoreY)
    {
		if (bossSM.enemyTarget == null) return false;

		Vector3 currentDirection = Vector3.zero;
		if (ignoreY)
        {
			//flattens the direction
			Vector3 flatChargePos = currentTargetPostion;
			flatChargePos.y = 0;

			Vector3 flatModelPos = movement.model.position;
			flatModelPos.y = 0;
			currentDirection = flatChargePos - flatModelPos;
		}
        else
        {
			currentDirection = currentTargetPostion - movement.model.position;
		}

		if (Vector3.Angle(currentDirection, movement.model.forward) < chargeDirectionAngleMargin)
		{
			return true;
		}
		
		return false;
	}
}
