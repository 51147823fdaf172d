/*
 * Specializes the charge for the boss. Entering sets the Charging animator flag, and targeting
 * uses the player's predicted position. When the charge ends, ChargeCompleted acts on what the
 * path cast hit: the host sends a hit message to other peers, pillars advance and may kill the
 * boss, walls play a sound, and the see-player cooldown is set from the boss's distance to the
 * player.
 */
using System;
using UnityEngine;

public class AI_State_VarunaBoss_Charge : AI_State_Charge
{
	public AnimatorController animCont;

	[SerializeField]
	[FMODUnity.EventRef]
	private string eventRef_hitWall;

	private AI_StateMachine_Boss_Varuna bossStatemachine;

	protected override void Start()
	{
		base.Start();
		bossStatemachine = stateMachine as AI_StateMachine_Boss_Varuna;
	}

	public override void EnterState()
	{
		base.EnterState();
		animCont.SetBool("Charging", true);
	}

	protected override bool ChargeCompleted(RaycastHit hitTowards)
	{
		// The base always returns true; its result is not used.
		base.ChargeCompleted(hitTowards);

		if (hitTowards.collider != null)
        {	
			//Alerts clients of boss
			if (Raft_Network.IsHost)
			{
				bossStatemachine.HitSolidWithChargeFeedback();
				Message_NetworkBehaviour_ID chargeHitMessage = new Message_NetworkBehaviour_ID(Messages.Charge_Hit, bossStatemachine.networkBehaviour.Network.NetworkIDManager, bossStatemachine.networkBehaviour.ObjectIndex);
				// The hit is sent reliably to every other peer over the game channel.
				bossStatemachine.networkBehaviour.Network.RPC(chargeHitMessage, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
	
			if (hitTowards.transform.tag == "Varuna_Boss_Pillar")
			{
				QuestInteractable_VarunaPillar pillar = hitTowards.collider.GetComponent<QuestInteractable_VarunaPillar>();

				// A pillar already at placeBarrelIndex is not advanced; it only sets the longer
				// cooldown below.
				if (pillar.CurrentObjectStateIndex != pillar.placeBarrelIndex)
                {
					pillar.SendOnInteractNetwork(null, true);

					if (pillar.killsBoss && pillar.IsAtMaxStateIndex)
                    {
						bossStatemachine.networkBehaviour.networkEntity.IsInvurnerable = false;
						// Invulnerability is cleared first so the 999999 damage applies. Returning
						// false keeps UpdateState from switching to the stun or interrupted state.
						ComponentManager<Network_Host>.Value.DamageEntity(bossStatemachine.networkBehaviour.networkEntity, bossStatemachine.networkBehaviour.transform, 999999, new Vector3(), Vector3.up, EntityType.Player, null);
						return false;
					}
					else
                    {
						// The cooldown shrinks with distance. Example: maxChargeCooldown 10 and a
						// player 30 away gives 10 - 5 = 5.
						bossStatemachine.seePlayer_component.SetCooldownTimeStamp(bossStatemachine.maxChargeCooldown - Vector3.Distance(stateMachine.transform.position, bossStatemachine.enemyTarget.FeetPosition) / 6f); //Quicker reset to charge up attack
						bossStatemachine.waypointCirculation.RandomNewOuterCirculationCount(); //Short but sweet circulation route
					}

				}
				else
                {
					// Dividing by 3 shortens the cooldown more than the /6 branch. Example: 10 -
					// 30/3 = 0.
					bossStatemachine.seePlayer_component.SetCooldownTimeStamp(bossStatemachine.maxChargeCooldown - Vector3.Distance(stateMachine.transform.position, bossStatemachine.enemyTarget.FeetPosition) / 3f);
				}
				
			}
			else
            {
				bossStatemachine.seePlayer_component.SetCooldownTimeStamp(bossStatemachine.maxChargeCooldown - Vector3.Distance(stateMachine.transform.position, bossStatemachine.enemyTarget.FeetPosition) / 3f); //Quicker reset to charge up attack
				//Play sound of hitting walll
				FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_hitWall, hitTowards.point);
			}

			

			
		}
		else
        {
			//Decide delay after longer delay only when missed
			bossStatemachine.seePlayer_component.SetCooldownTimeStamp(UnityEngine.Random.Range(1f, 2f));
		}

		

		return true;
	}

    protected override void HitPlayerLocally(Network_Player player)
    {
        base.HitPlayerLocally(player);
		bossStatemachine.waypointCirculation.RandomNewOuterCirculationCount();
	}

    protected override Vector3 GetPlayerTargettingVector()
    {
		MovementDeltaTracker deltaTrackerReference = bossStatemachine.GetEnemyTargetDeltaTracker();
		if (deltaTrackerReference != null)
		{
			// Without a tracker, the boss's own position is returned.
			// GetExtraDistanceInDirectionTo then gets a zero heading and places the charge point
			// on the boss, which already counts as within reach.
			return deltaTrackerReference.GetApproximateTrackedTransformPositionWithDeltaMovement(Vector3.Distance(stateMachine.transform.position, bossStatemachine.enemyTarget.transform.position) / 3.8f, false);
		}
			
		else
			return stateMachine.transform.position;
    }
}
