/*
 * This is the boar's slide state. On entry it switches to navmesh movement at slideMovementSpeed
 * and starts the slide sound. Each host frame it then slows down and steers toward
 * targetSlidePoint. Once within distanceToPointMin of that point, it changes to stunState.
 */
using FMODUnity;
using UnityEngine;

public class AI_State_Boar_Slide : AI_State
{
	[HideInInspector]
	public Vector3 targetSlidePoint = Vector3.zero;

	public AI_State boarRunState;

	public AI_State stunState;

	public AI_Movement movement;

	[SerializeField]
	private float distanceToPointMin = 0.5f;

	public float slideMovementSpeed;

	public float minimumSpeed = 2f;

	public float slideDeaccelerationMultiplier = 2f;

	[SerializeField]
	private StudioEventEmitter slideEmitter;

	private AI_StateMachine_Boar boarSM;

	protected override void Awake()
	{
		base.Awake();
		boarSM = (AI_StateMachine_Boar)stateMachine;
		movement = boarSM.movement;
	}

	public override void EnterState()
	{
		base.EnterState();
		movement.SetMovementType(MovementType.NavmeshAgent);
		movement.SetMovementSpeed(slideMovementSpeed);
		slideEmitter.PlaySafe();
	}

	public override void ExitState()
	{
		slideEmitter.TriggerQue();
		base.ExitState();
	}

	public override void UpdateState()
	{
		if (Raft_Network.IsHost)
		{
			base.UpdateState();
			// Speed drops by slideDeaccelerationMultiplier per second and stops being reduced once
			// it reaches minimumSpeed. For example, a speed of 8 with the default multiplier of 2
			// takes about 3 seconds to reach the floor of 2.
			if (movement.MovementSpeed > minimumSpeed)
			{
				movement.SetMovementSpeed(movement.MovementSpeed - Time.deltaTime * slideDeaccelerationMultiplier);
			}
			movement.MoveLook_Navmesh(targetSlidePoint, movement.MovementSpeed);
			if (Vector3.Distance(boarSM.transform.position, targetSlidePoint) < distanceToPointMin)
			{
				stateMachine.ChangeState(stunState);
			}
		}
	}

	private void StopSlideSound()
	{
		slideEmitter.StopSafe();
	}
}
