/*
 * This is the walking variant of the boar's circulate state and keeps the movement's rotation
 * speed. On the host, damage taken while this state is active sends a living, non-fearless boar at
 * the closest player. If there is no navmesh path to that player, the boar goes into runAwayState
 * instead.
 */
using UnityEngine;

public class AI_State_Boar_Circulate_Walk : AI_State_CirculateSpawn
{
	[SerializeField]
	private AI_State damageTakenState;

	[SerializeField]
	private AI_State runAwayState;

	private AI_StateMachine_Boar boarSM;

	protected override void Start()
	{
		base.Start();
		boarSM = (AI_StateMachine_Boar)stateMachine;
		if (Raft_Network.IsHost)
		{
			boarSM.networkBehaviour.networkEntity.OnDamageTakenEvent += OnDamageTaken;
		}
	}

	/// <summary>
	/// Returns true for the first living player within playerDistance who can be reached by
	/// navmesh, storing them as enemyTarget. Tame boars never detect anyone.
	/// </summary>
	protected override bool PlayerIsWithinRange()
	{
		if (GameModeValueManager.GetCurrentGameModeValue().boarVariables.isTame)
		{
			return false;
		}
		if (users != null)
		{
			foreach (Network_Player value in users.Values)
			{
				if (!(value == null) && !value.PlayerScript.IsDead)
				{
					Vector3 position = boarSM.transform.position;
					Vector3 position2 = value.transform.position;
					// The path check aims at a point one unit below the player's position rather
					// than at the position itself.
					if (Vector3.Distance(position, position2) <= playerDistance && boarSM.movement.agent.enabled && boarSM.movement.IsValidNavmeshPath(position2 + Vector3.down))
					{
						boarSM.enemyTarget = value;
						return true;
					}
				}
			}
		}
		return false;
	}

	private void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
	{
		if (boarSM.currentState != this)
		{
			return;
		}
		if (boarSM.IsStillAlive() && !boarSM.IsCurrentlyFearless)
		{
			boarSM.enemyTarget = Helper.ClosestPlayerToPoint(boarSM.transform.position);
			if (boarSM.enemyTarget != null)
			{
				if (boarSM.movement.agent.enabled && boarSM.movement.IsValidNavmeshPath(boarSM.enemyTarget.transform.position))
				{
					boarSM.ChangeState(damageTakenState);
				}
				else
				{
					RunAway();
				}
			}
		}
	}

	private void RunAway()
	{
		boarSM.ChangeState(runAwayState);
	}
}
