/*
 * In this host-driven state, the creature backs away in a straight line while an AttachPlayer
 * holds a player, for as long as dragTimer runs. Once the timer fires or no player is attached, it
 * changes to stopDraggingState. Leaving the state releases any player who is still attached.
 */
using UnityEngine;

public class AI_State_RunAway_DraggingPlayer : AI_State
{
	[SerializeField]
	private MovementType movementType = MovementType.NavmeshAgent;

	[SerializeField]
	private TimerEventer dragTimer;

	[SerializeField]
	private AttachPlayer attachPlayer;

	[SerializeField]
	private AI_State stopDraggingState;

	[SerializeField]
	private float movementSpeed;

	private AI_NetworkBehaviour networkBehaviour;

	protected override void Start()
	{
		base.Start();
		networkBehaviour = stateMachine.GetComponent<AI_NetworkBehaviour>();
		dragTimer.Initialize();
	}

	public override void EnterState()
	{
		base.EnterState();
		dragTimer.ResetTimer();
		stateMachine.movement.SetMovementType(movementType);
		// Rotation speed is set to zero so the movement does not turn the model while it backs up;
		// ExitState restores the default.
		stateMachine.movement.SetRotationSpeed(0f);
	}

	public override void ExitState()
	{
		base.ExitState();
		stateMachine.movement.SetRotationSpeed(stateMachine.movement.defaultRotationSpeed);
		if (attachPlayer != null && attachPlayer.HasPlayerAttached)
		{
			// The release places the player at the configured release point or offset but leaves
			// their rotation untouched.
			attachPlayer.StopCarryingPlayer(manipulatePosition: true, manipulateEuler: false);
		}
	}

	public override void UpdateState()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		if (attachPlayer != null && attachPlayer.HasPlayerAttached)
		{
			if (dragTimer.DoUpdate(Time.deltaTime))
			{
				stateMachine.ChangeState(stopDraggingState);
			}
			else
			{
				MoveBackwards();
			}
		}
		else
		{
			stateMachine.ChangeState(stopDraggingState);
		}
	}

	private void MoveBackwards()
	{
		// The direction is the model's backward vector flattened to the horizontal plane. Only the
		// NavmeshAgent movement type is moved, at movementSpeed units per second; every other type
		// leaves the creature in place.
		Vector3 vector = -stateMachine.movement.model.forward;
		vector.y = 0f;
		switch (movementType)
		{
		case MovementType.NavmeshAgent:
			stateMachine.movement.agent.Move(movementSpeed * Time.deltaTime * vector);
			break;
		case MovementType.Translate:
		case MovementType.CharacterController:
		case MovementType.None:
		case MovementType.Rigidbody_LookObstruction:
		case MovementType.GoldenRule:
		case MovementType.Translate_Simple:
		case MovementType.Rigidbody:
			break;
		}
	}
}
