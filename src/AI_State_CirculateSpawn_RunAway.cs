/*
 * Makes a spawn-circling state react to damage. It subscribes to the entity's damage event on
 * Start and unsubscribes on Destroy. When a hit lands while the state is active and the entity is
 * alive, it switches to damageTakenState, provided some player is found.
 */
using UnityEngine;
public class AI_State_CirculateSpawn_RunAway : AI_State_CirculateSpawn
{
	[SerializeField] private Network_Entity networkEntity;
	[SerializeField] private AI_State damageTakenState;
	[SerializeField] private AI_State runAwayState;

	protected override void Start()
	{
		base.Start();
		networkEntity.OnDamageTakenEvent += OnDamageTaken;
	}

	protected override void Destroy()
	{
		base.Destroy();
		// The entity may already be gone when this runs, so the null check keeps the unsubscribe
		// from touching a destroyed object.
		if (networkEntity != null)
		{
			networkEntity.OnDamageTakenEvent -= OnDamageTaken;
		}
	}

	private void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
	{
		if (active && !networkEntity.IsDead)
		{
			Network_Player network_Player = Helper.ClosestPlayerToPoint(stateMachine.transform.position, false);
			if (network_Player != null)
			{
				// Any movement type not listed leaves the state unchanged. Translate,
				// CharacterController and None switch states directly after the switch.
				switch (stateMachine.movement.MovementType)
				{
				default:
					return;
				case MovementType.NavmeshAgent:
					// Navmesh movers switch states only if their agent is enabled and a valid path
					// to the closest player exists.
					if (!stateMachine.movement.agent.enabled || !stateMachine.movement.IsValidNavmeshPath(network_Player.transform.position))
					{
						return;
					}
					stateMachine.ChangeState(damageTakenState);
					return;
				case MovementType.Translate:
					break;
				case MovementType.CharacterController:
					break;
				case MovementType.None:
					break;
				}
				stateMachine.ChangeState(damageTakenState);
			}
		}
	}
}
