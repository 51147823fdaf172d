/*
 * Hyena boss charge-and-pin attack. On entry the host runs the PinDown coroutine. It turns toward
 * the closest valid player until within 30 degrees, then plays the PinLoad charge-up for
 * chargeUpTime. Next it runs at the player on the navmesh until within reachPlayerDistance, or
 * until maxChargeTime passes. Finally it attaches the player, deals damage in one-second ticks
 * over totalPinTime, releases the player and moves to nextState. Clients mirror the charge sound
 * and the pin start and stop through FakeDeserialize. Losing a valid target before the pin starts
 * sends the boss to nextState.
 */
using FMODUnity;
using Steamworks;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class AI_State_PinDown : AI_State
{
	[SerializeField]
	private float movementSpeed = 1f;
	[SerializeField]
	private float accelerationSpeed = 5f;
	[SerializeField]
	private float chargeUpTime = 1f;
	[SerializeField]
	private float rotateSpeed = 1f;
	[SerializeField]
	private float reachPlayerDistance = 1f;
	[SerializeField]
	private float totalDamage = 1f;
	[SerializeField]
	private float totalPinTime = 1f;
	[SerializeField]
	private float maxChargeTime = 1f;
	[SerializeField]
	private AI_State nextState;
	[SerializeField]
	private AttachPlayer attachPlayerScript;
	[SerializeField]
	private AnimatorController animatorController;
	[SerializeField]
	private ParticleSystem droolParticles;
	[SerializeField]
	private string attackRoarAnimationParameter = string.Empty;
	[SerializeField]
	private string attackLoadUpAnimationParameter = string.Empty;
	[SerializeField]
	[EventRef]
	private string eventRef_roar = string.Empty;
	[SerializeField]
	[EventRef]
	private string eventRef_loadUp = string.Empty;
	[SerializeField]
	private StudioEventEmitter emitter_charge;
	[SerializeField]
	private StudioEventEmitter emitter_pindDown;

	private AI_StateMachine_HyenaBoss bossSM;
	private Raft_Network network;
	private Network_Host networkHost;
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

		bossSM = stateMachine as AI_StateMachine_HyenaBoss;

		// Looked up on first entry and cached; the host needs these for RPCs and for dealing
		// damage.
		if (networkBehaviour == null)
		{
			networkBehaviour = stateMachine.GetComponent<AI_NetworkBehaviour>();
		}
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		if (networkHost == null)
		{
			networkHost = ComponentManager<Network_Host>.Value;
		}

		stateMachine.movement.SetMovementType(MovementType.None);
		stateMachine.movement.SetMovementSpeed(0f, true);
		stateMachine.movement.SetRotationSpeed(rotateSpeed, true);

		// Only the host drives the attack; other peers see its effects through the RPCs, while
		// drool plays everywhere.
		if (Raft_Network.IsHost)
		{
			StartCoroutine(PinDown());
		}

		if (droolParticles != null)
		{
			droolParticles.Play();
		}
	}

	public override void ExitState()
	{
		base.ExitState();
		// This stops PinDown midway, so a pin in progress is released here, because the
		// coroutine's own StopPin call will no longer run.
		StopAllCoroutines();
		if (attachPlayerScript.HasPlayerAttached)
		{
			StopPin();
		}
		// Restores the speed that EnterState and PinDown set to zero.
		stateMachine.movement.SetMovementSpeed(stateMachine.movement.defaultMovementSpeed, true);

		if (droolParticles != null)
		{
			droolParticles.Stop();
		}

		if (emitter_charge != null)
		{
			emitter_charge.Stop();
		}
	}

	private void OnAnimationEvent(string animationEventName)
	{
		// The handler stays subscribed from Start onward, so events fired while another state is
		// active are ignored.
		if (active)
		{
			if (animationEventName == attackRoarAnimationParameter)
			{
				RuntimeManager.PlayOneShotSafe(eventRef_roar, stateMachine.transform.position);
			}
			else if (animationEventName == attackLoadUpAnimationParameter)
			{
				RuntimeManager.PlayOneShotSafe(eventRef_loadUp, stateMachine.transform.position);
			}
		}
	}

	private IEnumerator PinDown()
	{
		Network_Player targetPlayer = Helper.ClosestPlayerToPoint(stateMachine.transform.position);
		if (!bossSM.IsValidTarget(targetPlayer))
		{
			stateMachine.ChangeState(nextState);
			yield break;
		}

		stateMachine.movement.SetMovementSpeed(0f, true);

		// Starting at float.MaxValue makes the turning loop run at least once.
		float angle = float.MaxValue;
		while (angle > 30f)
		{
			if (!bossSM.IsValidTarget(targetPlayer))
			{
				stateMachine.ChangeState(nextState);
				yield break;
			}

			stateMachine.movement.Look(stateMachine.movement.model, targetPlayer.FeetPosition, stateMachine.movement.RotationSpeed, true);

			Vector3 targetDirection = targetPlayer.FeetPosition - stateMachine.transform.position;
			// Measured on the XZ plane so height differences between the boss and the player do
			// not hold up the turn.
			angle = Mathf.Abs(Vector3.Angle(targetDirection.XZOnly(), stateMachine.movement.model.forward.XZOnly()));
			yield return null;
		}

		animatorController.SetTrigger("PinLoad");
		float timer = 0f;
		// Keeps facing the player while the PinLoad charge-up plays.
		while (timer < chargeUpTime)
		{
			if (!bossSM.IsValidTarget(targetPlayer))
			{
				stateMachine.ChangeState(nextState);
				yield break;
			}

			timer += Time.deltaTime;
			stateMachine.movement.Look(stateMachine.movement.model, targetPlayer.FeetPosition, stateMachine.movement.RotationSpeed, true);
			yield return null;
		}

		// BEGIN TO RUN
		timer = 0f;
		float distance = 0f;
		stateMachine.movement.SetMovementType(MovementType.NavmeshAgent);

		// The StartCharge message is only sent when a charge emitter exists, because clients use
		// it only to play that emitter.
		if (emitter_charge != null)
		{
			emitter_charge.PlaySafe();

			if (Raft_Network.IsHost)
			{
				network.RPC(new Message_NetworkBehaviour_ID(Messages.HyenaBoss_StartCharge, network.NetworkIDManager, networkBehaviour.ObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		while (true)
		{
			timer += Time.deltaTime;
			// maxChargeTime caps the run; failing to reach the player in time ends the attack
			// without a pin.
			if (!bossSM.IsValidTarget(targetPlayer) || timer >= maxChargeTime)
			{
				stateMachine.ChangeState(nextState);
				yield break;
			}

			stateMachine.movement.ChangeMovementSpeedTowards(this.movementSpeed, this.accelerationSpeed);
			stateMachine.movement.MoveLook_Navmesh(targetPlayer.FeetPosition, stateMachine.movement.MovementSpeed);

			// The distance is taken before the yield and checked after it, so the loop ends on the
			// frame after the player came within reach.
			distance = stateMachine.transform.position.DistanceXZ(targetPlayer.FeetPosition);
			yield return null;

			if (distance <= reachPlayerDistance)
			{
				break; // START TO PIN THE PLAYER
			}
		}

		stateMachine.movement.SetMovementType(MovementType.None);
		if (!bossSM.IsValidTarget(targetPlayer))
		{
			stateMachine.ChangeState(nextState);
			yield break;
		}
		StartPin(targetPlayer);

		timer = 0f;
		float tickRate = 1f;
		// One tick per second of pin time, with at least one tick: totalPinTime 3 gives 3 ticks,
		// while 0.5 floors to 0 and is clamped to 1.
		int ticks = Mathf.Clamp(Mathf.FloorToInt(totalPinTime / tickRate), 1, int.MaxValue);

		float modeDamage = GameModeValueManager.GetCurrentGameModeValue().utopiaBossVariables.damageMultiplier;
		// Scaled by the game mode's boss damage multiplier: totalDamage 30 with a multiplier of
		// 1.5 gives 45, split over 3 ticks as 15 each.
		float damage = totalDamage * modeDamage;

		float damagePerTick = damage / ticks;
		float tickTimer = 0f;
		while (timer < totalPinTime)
		{
			timer += Time.deltaTime;
			tickTimer += Time.deltaTime;

			// During the pin, only a null player ends it early; IsValidTarget is not checked in
			// this loop.
			if (targetPlayer == null)
			{
				StopPin();
				stateMachine.ChangeState(nextState);
				yield break;
			}

			if (tickTimer >= tickRate)
			{
				// Subtracting keeps the overshoot, so ticks stay on a one-second cadence despite
				// uneven frame times.
				tickTimer -= tickRate;
				networkHost.DamageEntity(targetPlayer.Stats, null, damagePerTick, targetPlayer.transform.position, Vector3.up, EntityType.Enemy);
			}

			yield return null;
		}

		StopPin();
		// Holds for one second after the release before handing over to nextState.
		yield return new WaitForSeconds(1f);
		stateMachine.ChangeState(nextState);
		yield break;
	}

	private void StartPin(Network_Player player)
	{
		// A null player is ignored, including one passed in from FakeDeserialize.
		if (player == null)
		{
			return;
		}

		attachPlayerScript.StartCarryingPlayer(player, true);
		animatorController.SetBool("Pin", true);

		// Runs on the host and, through FakeDeserialize, on clients; only the host forwards the
		// message.
		if (Raft_Network.IsHost)
		{
			network.RPC(new Message_NetworkBehaviour_ID_SteamID(Messages.HyenaBoss_StartPin, network.NetworkIDManager, networkBehaviour.ObjectIndex, player.steamID), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}

		if (emitter_pindDown != null)
		{
			emitter_pindDown.Stop(); // stop before playing to make sure it doesnt play twice for host
			emitter_pindDown.Play();
		}

		if (emitter_charge != null)
		{
			emitter_charge.Stop();
		}
	}

	private void StopPin()
	{
		attachPlayerScript.StopCarryingPlayer(true, true);
		animatorController.SetBool("Pin", false);

		if (Raft_Network.IsHost)
		{
			network.RPC(new Message_NetworkBehaviour_ID(Messages.HyenaBoss_StopPin, network.NetworkIDManager, networkBehaviour.ObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}

		if (emitter_pindDown != null)
		{
			emitter_pindDown.Stop();
		}
	}

	/// <summary>
	/// Client-side mirror of the host's pin RPCs. Unlisted message types are ignored, and false is
	/// returned in every case.
	/// </summary>
	public bool FakeDeserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.HyenaBoss_StartPin:
				Message_NetworkBehaviour_ID_SteamID start = msg as Message_NetworkBehaviour_ID_SteamID;
				StartPin(network.GetPlayerFromID(start.SteamID));
				break;

			case Messages.HyenaBoss_StopPin:
				StopPin();
				break;

			case Messages.HyenaBoss_StartCharge:
				if (emitter_charge != null)
				{
					emitter_charge.PlaySafe();
				}
				break;
		}
		return false;
	}
}
