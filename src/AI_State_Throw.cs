/*
 * Hyena boss stone-throw attack. On entry the host starts ThrowMultiple on CoroutineManager. For
 * each of numberOfThrows, it sets and broadcasts a growing dig speed multiplier and runs Throw.
 * Throw triggers Dig, waits for the dig-end animation event and spawns a stone. It then turns
 * toward the closest valid player until the throw event, predicts where that player will be,
 * broadcasts the point and flies the stone there on a curve. The waiting flags are set by the
 * coroutine and cleared by OnAnimationEvent, so animation events pace each throw. Clients repeat
 * the spawn, the multiplier and the flight through FakeDeserialize.
 */
using FMODUnity;
using Steamworks;
using System;
using System.Collections;
using UnityEngine;

public class AI_State_Throw : AI_State
{
	[SerializeField]
	private AI_StateMachine_HyenaBoss bossSM;
	[SerializeField]
	private int numberOfThrows = 1;
	[SerializeField]
	private float rotationSpeed = 1f;
	[SerializeField]
	private float predictDistance = 1f;
	[SerializeField]
	private float throwHeight = 1f;
	[SerializeField]
	private float stoneTravelTime = 1f;
	[SerializeField]
	private float pullStoneIncrement = 0.2f;
	[SerializeField]
	private float throwAngleOffset = 90f;
	[SerializeField]
	private float acidInterval = 90f;
	[SerializeField]
	private AI_State nextState;
	[SerializeField]
	private AnimatorController animatorController;
	[SerializeField]
	private StoneDrop stonePrefab;
	[SerializeField]
	private Transform stoneSpawnParent;
	[SerializeField]
	[EventRef]
	private string eventRef_pullStone = string.Empty;
	[SerializeField]
	private string animationDigStartParameter = string.Empty;
	[SerializeField]
	private string animationDigEndParameter = string.Empty;
	[SerializeField]
	private string animationThrowParameter = string.Empty;
	[SerializeField]
	private ParticleSystem digParticles;

	/// <summary>
	/// Handle kept so ExitState can stop the host's routine on CoroutineManager.
	/// </summary>
	private Coroutine throwRoutine;
	/// <summary>
	/// The latest spawned stone; ExitState destroys it if it is still present.
	/// </summary>
	private StoneDrop stone;
	private bool waitingForDig;
	private bool waitingForThrow;
	private Raft_Network network;
	private AI_NetworkBehaviour networkBehaviour;

	protected override void Start()
	{
		base.Start();
		if (animatorController != null)
		{
			animatorController.OnAnimationEvent += OnAnimationEvent;
		}
	}

	public override void EnterState()
	{
		base.EnterState();

		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		if (networkBehaviour == null)
		{
			networkBehaviour = stateMachine.GetComponent<AI_NetworkBehaviour>();
		}

		stateMachine.movement.SetMovementType(MovementType.None);
		stateMachine.movement.SetMovementSpeed(0f, true);
		stateMachine.movement.SetRotationSpeed(rotationSpeed, true);

		// Cleared on entry so no flag from an interrupted throw carries over.
		waitingForDig = false;
		waitingForThrow = false;

		if (Raft_Network.IsHost)
		{
			throwRoutine = CoroutineManager.Singleton.AddCoroutine(ThrowMultiple());
		}
	}

	public override void ExitState()
	{
		base.ExitState();

		if (Raft_Network.IsHost && throwRoutine != null)
		{
			CoroutineManager.Singleton.StopCoroutine(throwRoutine);
			throwRoutine = null;
		}

		// Clears any pending PullStone trigger so it cannot fire after leaving this state.
		animatorController.animator.ResetTrigger("PullStone");

		if (stone != null)
		{
			UnityEngine.Object.Destroy(stone.gameObject);
		}
	}

	private void OnAnimationEvent(string animationEventName)
	{
		// Subscribed from Start onward, so events fired while another state runs are ignored.
		if (!active)
		{
			return;
		}

		if (animationEventName == animationDigStartParameter)
		{
			if (digParticles != null)
			{
				digParticles.Play();
			}
			RuntimeManager.PlayOneShotAttachedSafe(eventRef_pullStone, stateMachine.gameObject);
		}
		else if (animationEventName == animationDigEndParameter)
		{
			if (digParticles != null)
			{
				digParticles.Stop();
			}
			// Releases the wait in Throw so the stone gets spawned.
			waitingForDig = false;
		}
		else if (animationEventName == animationThrowParameter)
		{
			// Releases Throw's turning loop so the stone gets thrown.
			waitingForThrow = false;
		}
	}

	public void SpawnStone()
	{
		// Parented to stoneSpawnParent so it moves with that transform until ThrowStoneToPosition
		// detaches it.
		stone = UnityEngine.Object.Instantiate(stonePrefab, stoneSpawnParent.position, Quaternion.identity, stoneSpawnParent);
		stone.transform.localEulerAngles = Vector3.zero;

		if (Raft_Network.IsHost)
		{
			network.RPC(new Message_NetworkBehaviour_ID(Messages.HyenaBoss_SpawnStone, network.NetworkIDManager, networkBehaviour.ObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	private IEnumerator ThrowMultiple()
	{
		if (Raft_Network.IsHost)
		{
			for (int i = 0; i < numberOfThrows; i++)
			{
				// With an increment of 0.2, throws 0, 1 and 2 get multipliers of 1.0, 1.2 and 1.4.
				float pullStoneMultiplier = 1f + i * pullStoneIncrement;
				SetDigStoneMultiplier(pullStoneMultiplier);

				network.RPC(new Message_NetworkBehaviour_ID_Float(Messages.HyenaBoss_DigStoneMultiplier, network.NetworkIDManager, networkBehaviour.ObjectIndex, pullStoneMultiplier), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

				// Yielding the nested enumerator waits for the whole throw, stone flight included,
				// before starting the next one.
				yield return Throw();
			}
			stateMachine.ChangeState(nextState);
		}

		yield break;
	}

	private IEnumerator Throw()
	{
		Network_Player targetPlayer = Helper.ClosestPlayerToPoint(stateMachine.transform.position);
		// Returns without changing state, so ThrowMultiple goes on to its next throw.
		if (!bossSM.IsValidTarget(targetPlayer))
		{
			yield break;
		}

		waitingForDig = true;
		animatorController.SetTrigger("Dig");
		// Waits until the dig-end animation event clears the flag.
		while (waitingForDig)
		{
			yield return null;
		}

		SpawnStone();

		waitingForThrow = true;
		while (waitingForThrow)
		{
			if (!bossSM.IsValidTarget(targetPlayer))
			{
				stateMachine.ChangeState(nextState);
				yield break;
			}

			// Yaw only; throwAngleOffset turns the model away from facing the target, so 90 turns
			// it a quarter turn about Y.
			Quaternion lookRotation = Quaternion.LookRotation((targetPlayer.FeetPosition - stateMachine.transform.position).XZOnly(), Vector3.up);
			lookRotation *= Quaternion.Euler(0f, throwAngleOffset, 0f);
			// Each frame covers a fraction of the remaining turn equal to Time.deltaTime times
			// RotationSpeed.
			stateMachine.movement.model.rotation = Quaternion.Slerp(stateMachine.movement.model.rotation, lookRotation, Time.deltaTime * stateMachine.movement.RotationSpeed);
			yield return null;
		}

		if (!bossSM.IsValidTarget(targetPlayer))
		{
			stateMachine.ChangeState(nextState);
			yield break;
		}

		// Predicted by the target's movement delta tracker, with the height flattened to the
		// boss's own y.
		Vector3 hitPosition = targetPlayer.MovementDeltaTracker.GetApproximateTrackedTransformPositionWithDeltaMovement(predictDistance, false);
		hitPosition.y = stateMachine.transform.position.y;

		// Sent before the host's flight starts so clients fly their copy of the stone to the same
		// point.
		network.RPC(new Message_NetworkBehaviour_ID_Vector3(Messages.HyenaBoss_ThrowStone, network.NetworkIDManager, networkBehaviour.ObjectIndex, hitPosition), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

		yield return ThrowStoneToPosition(hitPosition);
		yield break;
	}

	private IEnumerator ThrowStoneToPosition(Vector3 targetPosition)
	{
		// Nothing to throw when the stone was destroyed or never spawned.
		if (stone == null)
		{
			yield break;
		}

		// Detached so the flight runs in world space, independent of the boss's movement.
		stone.transform.SetParentSafe(null);

		Vector3 startPos = stone.transform.position;
		float timer = 0f;
		float acidTimer = 0f;
		while (timer < stoneTravelTime)
		{
			timer += Time.deltaTime;

			// The stone can be destroyed mid-flight, for example by ExitState.
			if (stone == null)
			{
				yield break;
			}

			// The curve parameter timer / stoneTravelTime runs from 0 to 1. With a travel time of
			// 1 at 60 frames per second that is about 60 steps, and the last one can slightly
			// exceed 1.
			stone.transform.position = Helper.GetBezierCurveValue(startPos, targetPosition, throwHeight, timer / stoneTravelTime);

			acidTimer += Time.deltaTime;
			// Drops one acid pool per full acidInterval of flight; a flight shorter than the
			// interval drops none.
			if (acidTimer >= acidInterval)
			{
				acidTimer = 0f;
				bossSM.CreateAcidPool(stone.transform.position, 1.5f);
			}
			yield return null;
		}

		if (stone != null)
		{
			stone.OnStoneImpact(false);
		}
	}

	private void SetDigStoneMultiplier(float multiplier)
	{
		animatorController.animator.SetFloat("DigStoneMultiplier", multiplier);
	}

	/// <summary>
	/// Client-side mirror of the host's throw RPCs. Unlisted message types are ignored, and false
	/// is returned in every case.
	/// </summary>
	public bool FakeDeserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.HyenaBoss_SpawnStone:
				SpawnStone();
				break;

			case Messages.HyenaBoss_ThrowStone:
				Message_NetworkBehaviour_ID_Vector3 throwStone = msg as Message_NetworkBehaviour_ID_Vector3;
				CoroutineManager.Singleton.AddCoroutine(ThrowStoneToPosition((Vector3)throwStone.Vector));
				break;

			case Messages.HyenaBoss_DigStoneMultiplier:
				Message_NetworkBehaviour_ID_Float setMultiplier = msg as Message_NetworkBehaviour_ID_Float;
				SetDigStoneMultiplier(setMultiplier.floatValue);
				break;
		}
		return false;
	}
}
