/*
 * Charges up while turning to face the nearest player within 30 units, and passes that player on
 * to the next state. With lockOnMode, the timer runs only once the model faces the player within
 * chargeDirectionAngleMargin, after which turning stops. Without it, the model keeps turning and
 * the timer runs from the start, but finishing waits until the facing check passes. A missing
 * player sends the machine to fallbackState.
 */
using FMODUnity;
using UnityEngine;

public class AI_State_ChargeUp_Target : AI_State_ChargeUp
{
	[SerializeField]
	private AI_Movement movement;

	[SerializeField]
	private float chargeDirectionAngleMargin = 10f;

	[SerializeField]
	private float rotationSpeed = 10f;

	[SerializeField]
	private AI_State fallbackState;

	[SerializeField]
	[Space(10)]
	private bool lockOnMode = true;

	[SerializeField]
	private bool ignoreYPositioning = true;

	private Network_Player player;

	private bool isLockedOn;


	protected override void Awake()
	{
		base.Awake();
	}


	public override void EnterState()
	{
		base.EnterState();
		player = Helper.ClosestPlayerToPoint(stateMachine.transform.position, 30f, false, false);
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


	protected override void IncrementChannelTimer()
	{
		if (lockOnMode && !isLockedOn)
		{
			return;
		}

		base.IncrementChannelTimer();
	}


	protected override void ChannelCharge()
	{
		if (player == null)
		{
			stateMachine.ChangeState(fallbackState);
			return;
		}

		base.ChannelCharge();

		//no lock on mode, turn like any other sate
		if (lockOnMode)
		{
			if (IsInAngle(ignoreYPositioning))
			{
				// Once set, the lock holds until the next ResetState, even if the player moves out
				// of the angle.
				isLockedOn = true;
			}

			if (isLockedOn)
			{
				return;
			}
		}

		//if locked on mode update turning until locked on
		Vector3 position = player.transform.position;
		// Aiming at the model's own height keeps the turn horizontal.
		if (ignoreYPositioning)
		{
			position.y = movement.model.position.y;
		}
		movement.Look(movement.model, position, rotationSpeed);
	}


	protected override void ChargeFinished()
	{
		if (!lockOnMode && !IsInAngle(ignoreYPositioning))
		{
			return;
		}

		base.ChargeFinished();
	}

	protected override void ChangeToChargeChannelFinishedState()
	{
		stateMachine.ChangeState(chargeChannelDoneState, player);
	}


	private bool IsInAngle(bool ignoreY)
	{
		if (player == null)
		{
			return false;
		}

		Vector3 direction = Vector3.zero;

		if (ignoreY)
		{
			Vector3 playerPosition = player.transform.position;
			playerPosition.y = 0f;

			Vector3 boarPosition = movement.model.position;
			boarPosition.y = 0f;

			direction = playerPosition - boarPosition;
		}
        else
        {
			direction = player.transform.position - movement.model.position;
        }

		// Example: with the default 10-degree margin, a player 8 degrees off the model's forward
		// counts as in angle, and one 12 degrees off does not.
		if (Vector3.Angle(direction, movement.model.forward) < chargeDirectionAngleMargin)
		{
			return true;
		}

		return false;
	}
}
