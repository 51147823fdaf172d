/*
 * Runs a charge at the nearest player, worked out on the host. On entry it picks a target within
 * 35 units, rolls a charge distance and resolves a navmesh point toward the target's feet. Each
 * frame it then moves there until a slide, a timeout or arrival switches the machine to another
 * state. The horn damage box is armed and hooked while the state is active, so hitting the local
 * player starts an impale. Leaving the state disarms the box, clears the target and timer, and on
 * the host releases any carried player.
 */
using FMODUnity;
using Steamworks;
using System;
using UnityEngine;
using UnityEngine.AI;

public class AI_ChargeTowards : AI_State
{
	[SerializeField]
	[Space(10)]
	private AI_State chargeInterruptedState;

	[SerializeField]
	private AI_State chargeDoneState;

	[SerializeField]
	private AI_State_Boar_Slide boarSlideState;

	[SerializeField]
	private float minChargeDistance = 20f;

	[SerializeField]
	private float maxChargeDistance = 35f;

	[SerializeField]
	private float maxChargeDuration = 6f;

	[SerializeField]
	[Space(10f)]
	private bool isAutoUpdatingChargeTargetting;

	[SerializeField]
	private float autoUpdateChargeTargettingDistance = 10f;

	[SerializeField]
	private bool keepChargingWhileCloseToTarget;

	[SerializeField]
	private float distanceToKeepCharging = 5f;

	[SerializeField]
	[Space(10f)]
	private DamageBox hornDamageBox;

	[SerializeField]
	private AttachPlayer attachPlayer;

	[SerializeField]
	private bool exitStateOnDamageBoxHit;

	[Space(10f)]
	[SerializeField]
	private bool isFearlessInState = true;

	[SerializeField]
	private float stateChargeSpeed = 20f;

	[SerializeField]
	private float stateChargeModelTurnRate = 10f;

	[SerializeField]
	private float stateNavAgentAngularSpeed = 120f;

	[SerializeField]
	private float stateNavAgentAcceleration = 50f;

	[SerializeField]
	private float distanceToPointStartSliding = 8f;

	[SerializeField]
	private float distanceToChargePointMinimum = 2f;

	[SerializeField]
	private MovementType chargeMovementType = MovementType.NavmeshAgent;

	[SerializeField]
	[Space(10f)]
	private float navMeshCheckDistance = 0.5f;

	[SerializeField]
	private float minimumInterupptChargePlayerToTargetDistance = 2f;

	private NavMeshAgent agent;

	private AI_Movement movement;

	private float chargeChannel;

	private Vector3 chargeTargetPoint = Vector3.zero;

	private Raft_Network network;

	/// <summary>
	/// Player being charged, set only on the host in EnterState and cleared in ExitState, so a null
	/// here in UpdateState means there is no target and the charge ends as interrupted.
	/// </summary>
	private Network_Player enemyTarget;

	private AI_StateMachine_Animal stateMachine_Animal;


	protected override void Awake()
	{
		base.Awake();
		// base.Awake must run first, since it looks up stateMachine, whose movement and agent are
		// cached here.
		movement = stateMachine.movement;
		agent = movement.agent;
	}


	protected override void Start()
	{
		base.Start();
		network = ComponentManager<Raft_Network>.Value;
		// Null unless the parent machine is an AI_StateMachine_Animal; EnterState,
		// HitPlayerLocally and UnHookPlayer read its transform or networkBehaviour, so this state
		// expects that machine type.
		stateMachine_Animal = stateMachine as AI_StateMachine_Animal;
	}


	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(chargeTargetPoint, 2f);
	}


	public override void EnterState()
	{
		base.EnterState();

		hornDamageBox.OnDamage += HitPlayerLocally;
		hornDamageBox.SetDamageBoxActive(true);
		movement.SetMovementType(chargeMovementType);

		// Speed, turn rate, target and charge point are set on the host only; UpdateState also
		// returns early on clients, so clients run only the damage box part.
		if (Raft_Network.IsHost)
		{
			movement.SetMovementSpeed(stateChargeSpeed, true);
			movement.SetRotationSpeed(stateChargeModelTurnRate, true);

			agent.angularSpeed = stateNavAgentAngularSpeed;
			agent.acceleration = stateNavAgentAcceleration;

			if (enemyTarget == null)
			{
				enemyTarget = Helper.ClosestPlayerToPoint(stateMachine_Animal.transform.position, 35f, false, false);

				if (enemyTarget == null)
				{
					stateMachine.ChangeState(chargeInterruptedState);
					return;
				}
			}

			float chargeDistance = UnityEngine.Random.Range(minChargeDistance, maxChargeDistance);
			chargeTargetPoint = Helper.GetClosestPointOnNavMeshInDirectionTo(stateMachine.transform.position, enemyTarget.FeetPosition, chargeDistance, navMeshCheckDistance, 2f, NavCheckType.AFTER);

			// When movement reports no valid navmesh path to the AFTER result, the lookup is
			// repeated with NavCheckType.BEFORE, and that second result is used without being
			// checked again.
			if (!movement.IsValidNavmeshPath(chargeTargetPoint))
			{
				chargeTargetPoint = Helper.GetClosestPointOnNavMeshInDirectionTo(stateMachine.transform.position, enemyTarget.FeetPosition, chargeDistance, navMeshCheckDistance, 2f, NavCheckType.BEFORE);
			}
		}
	}


	public override void ExitState()
	{
		base.ExitState();

		hornDamageBox.OnDamage -= HitPlayerLocally;
		// Reset here so the next entry's charge starts its duration from zero.
		chargeChannel = 0f;
		enemyTarget = null;

		if (movement != null)
		{
			movement.SetMovementType(MovementType.None);
			movement.SetMovementSpeed(movement.defaultMovementSpeed, true);
		}

		if (hornDamageBox != null)
		{
			hornDamageBox.SetDamageBoxActive(false);
		}

		UnHookPlayer();
	}


	public override void UpdateState()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}

		if (enemyTarget == null)
		{
			stateMachine.ChangeState(chargeInterruptedState);
			return;
		}

		base.UpdateState();

		switch (chargeMovementType)
		{
			case MovementType.Agent:
				movement.MoveLookObstruction_Translate(stateMachine.transform, chargeTargetPoint, movement.MovementSpeed, movement.RotationSpeed);
				break;

			case MovementType.NavmeshAgent:
				movement.MoveLook_Navmesh(chargeTargetPoint, movement.MovementSpeed);
				break;
		}

		chargeChannel += Time.deltaTime;

		// The slide check comes first each frame. With the defaults (slide within 8, done within
		// 2), any frame within 2 of the point is also within 8, so arriving ends the charge as
		// done only while the target stands within 2 units of the point. Otherwise the boar slides
		// toward the same point.
		if (!IsEnemyTargetCloseToChargePoint() && IsBoarWithinSlideRange())
		{
			boarSlideState.targetSlidePoint = chargeTargetPoint;
			stateMachine.ChangeState(boarSlideState);
			return;
		}

		// Example: with maxChargeDuration 6 the state ends as done after 6 seconds even if the
		// point was never reached, unless KeepCharging holds it in the state.
		if (IsChargeTimeLimitPassed() || IsTooCloseToChargePoint())
		{
			if (!KeepCharging())
			{
				stateMachine.ChangeState(chargeDoneState);
				return;
			}
		}
	}


	private bool IsTooCloseToChargePoint()
	{
		if (Vector3.Distance(stateMachine.transform.position, chargeTargetPoint) <= distanceToChargePointMinimum)
		{
			return true;
		}

		return false;
	}


	private bool IsChargeTimeLimitPassed()
	{
		if (chargeChannel >= maxChargeDuration)
		{
			return true;
		}

		return false;
	}


	private bool KeepCharging()
	{
		if (keepChargingWhileCloseToTarget)
		{
			// Only with keepChargingWhileCloseToTarget set: a live target whose feet are closer
			// than distanceToKeepCharging (5 by default) and reachable on the navmesh keeps the
			// charge going. The checks then repeat every frame, since the timer is not reset.
			if (!enemyTarget.PlayerScript.IsDead &&
				Vector3.Distance(stateMachine.transform.position, enemyTarget.FeetPosition) < distanceToKeepCharging &&
				movement.IsValidNavmeshPath(enemyTarget, true))
			{
				return true;
			}
		}
		else
		{
			return false;
		}

		return false;
	}


	private bool IsEnemyTargetCloseToChargePoint()
	{
		if(Vector3.Distance(enemyTarget.transform.position, chargeTargetPoint) < minimumInterupptChargePlayerToTargetDistance)
		{
			return true;
		}

		return false;
	}


	private bool IsBoarWithinSlideRange()
	{
		if (Vector3.Distance(stateMachine.transform.position, chargeTargetPoint) <= distanceToPointStartSliding)
		{
			return true;
		}

		return false;
	}


	private void HitPlayerLocally(Network_Player player)
	{
		// Only the peer that owns the hit player acts on the impale: the host carries the player
		// and tells the other peers, while a client sends the same message to the host.
		if (attachPlayer != null && player.IsLocalPlayer)
		{
			Message_NetworkBehaviour_ID_SteamID message = new Message_NetworkBehaviour_ID_SteamID(
				Messages.Boar_Impale_Player,
				network.NetworkIDManager,
				stateMachine_Animal.networkBehaviour.ObjectIndex,
				player.steamID);

			if (Raft_Network.IsHost)
			{
				attachPlayer.StartCarryingPlayer(player, true);
				stateMachine_Animal.networkBehaviour.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				stateMachine_Animal.networkBehaviour.Network.SendP2P(stateMachine_Animal.networkBehaviour.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}

		if (Raft_Network.IsHost && exitStateOnDamageBoxHit)
		{
			stateMachine.ChangeState(chargeDoneState);
			return;
		}
	}


	private void UnHookPlayer()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}

		if (attachPlayer != null)
		{
			Network_Player carriedPlayer = attachPlayer.carriedPlayer;

			if (carriedPlayer != null)
			{
				Message_NetworkBehaviour_ID_SteamID message = new Message_NetworkBehaviour_ID_SteamID(
					Messages.Boar_Depale_Player,
					stateMachine_Animal.networkBehaviour.Network.NetworkIDManager,
					stateMachine_Animal.networkBehaviour.ObjectIndex,
					carriedPlayer.steamID);

				attachPlayer.StopCarryingPlayer(true, true);
				stateMachine_Animal.networkBehaviour.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}
}
