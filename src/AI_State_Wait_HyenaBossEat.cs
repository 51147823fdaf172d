/*
 * Hyena boss feeding pause. Start finds the Boss_OlofPart2 object of interest, registers this
 * state on it and subscribes to OnThrowMeat. While the state is active, the host turns the boss
 * toward that object and, once within 10 degrees, asks it to throw meat. The throw callback starts
 * Eat on CoroutineManager. Eat plays the eat sound, waits eatDuration, hides the meat and has the
 * host move to nextState. A non-null eatRoutine marks eating as in progress.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;

public class AI_State_Wait_HyenaBossEat : AI_State
{
	[SerializeField]
	private AI_State nextState;
	[SerializeField]
	private AnimatorController animatorController;
	[SerializeField]
	[EventRef]
	private string eventRef_eat = string.Empty;

	[SerializeField]
	public Transform meatTargetPoint;
	[SerializeField]
	private float eatDuration;
	[SerializeField]
	private float rotationSpeed;

	private AI_StateMachine_HyenaBoss bossSM;
	private Boss_OlofPart2 olof;
	private Coroutine eatRoutine;

	protected override void Awake()
	{
		base.Awake();
		bossSM = stateMachine as AI_StateMachine_HyenaBoss;
	}

	private void OnDestroy()
	{
		// Stops Eat on CoroutineManager so it does not keep running for a destroyed state.
		if (eatRoutine != null)
		{
			CoroutineManager.Singleton.StopCoroutine(eatRoutine);
			eatRoutine = null;
		}
	}

	protected override void Start()
	{
		base.Start();
		if (olof == null)
		{
			Transform objectOfInterest = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Utopia_BossOlofPart2);
			if (objectOfInterest != null)
			{
				olof = objectOfInterest.GetComponent<Boss_OlofPart2>();
				if (olof != null)
				{
					olof.hyenaState = this;
					olof.OnThrowMeat += OnOlofThrowMeat;
				}
			}
		}
	}

	public override void EnterState()
	{
		base.EnterState();

		if (Raft_Network.IsHost)
		{
			// The host snaps the boss to the boss zone's height, keeping x and z.
			Vector3 position = stateMachine.transform.position;

			AreaZone bossZone = bossSM.GetBossZone();
			if (bossZone != null)
			{
				position.y = bossZone.transform.position.y;
			}

			stateMachine.transform.position = position;
		}

		stateMachine.movement.SetMovementType(MovementType.None);
		stateMachine.movement.SetMovementSpeed(0f, true);
		stateMachine.movement.SetRotationSpeed(rotationSpeed, true);

		meatTargetPoint.localScale = Vector3.one;

		if (olof != null)
		{
			olof.ResetThrow();
		}

		// Drops any leftover eat routine so UpdateState resumes requesting a throw.
		if (eatRoutine != null)
		{
			CoroutineManager.Singleton.StopCoroutine(eatRoutine);
			eatRoutine = null;
		}
	}

	public override void ExitState()
	{
		base.ExitState();

		if (eatRoutine != null)
		{
			CoroutineManager.Singleton.StopCoroutine(eatRoutine);
			eatRoutine = null;
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		// While eatRoutine is null, StartThrowingMeat is called on every frame the boss faces
		// within 10 degrees, until OnThrowMeat starts eating.
		if (Raft_Network.IsHost && olof != null && eatRoutine == null)
		{
			stateMachine.movement.Look(stateMachine.movement.model, olof.transform.position, stateMachine.movement.RotationSpeed, true);

			float angle = Mathf.Abs(Vector3.Angle((olof.transform.position - stateMachine.transform.position).XZOnly(), stateMachine.movement.model.forward.XZOnly()));
			if (angle < 10f)
			{
				olof.StartThrowingMeat();
			}
		}
	}

	private void OnOlofThrowMeat()
	{
		if (active)
		{
			// Restarts eating instead of running a second Eat alongside the first.
			if (eatRoutine != null)
			{
				CoroutineManager.Singleton.StopCoroutine(eatRoutine);
			}
			eatRoutine = CoroutineManager.Singleton.AddCoroutine(Eat());
		}
	}

	private IEnumerator Eat()
	{
		if (Raft_Network.IsHost)
		{
			animatorController.SetTrigger("Eat");
		}
		RuntimeManager.PlayOneShotSafe(eventRef_eat, stateMachine.transform.position);
		yield return new WaitForSeconds(eatDuration);
		olof.meat.gameObject.SetActiveSafe(false);

		if (Raft_Network.IsHost)
		{
			stateMachine.ChangeState(nextState);
		}
		eatRoutine = null;
		yield break;
	}
}
