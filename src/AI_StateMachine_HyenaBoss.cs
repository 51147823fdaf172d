/*
 * Drives a boss creature that, on the host, is pulled back into its area zone and periodically
 * forced into an eat state. Once it has left its start state, the host checks every 10 seconds
 * whether the boss is outside the zone and warps its NavMeshAgent to the zone centre. The host
 * also advances an eat timer during listed states. It switches to the eat state when that timer
 * expires in an allowed state or when accumulated damage reaches damageThreshold. Damage outside
 * the dead and decay states also spawns a shrinking acid pool, which removes itself through
 * RemovePool when its damage area finishes shrinking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Sirenix.Serialization;

public class AI_StateMachine_HyenaBoss : AI_StateMachine_Animal
{
    public List<AI_State> statesToIncreaseEatTimer = new List<AI_State>();
    public List<AI_State> canSwitchToEatStates = new List<AI_State>();

    public float damageThreshold = 50f;

    public AcidPool acidPoolPrefab;
    public float acidPoolDuration;
    public AI_State eatState;
    public AI_State throwState;
    public TimerEventer eatTimer;
    public GameObject playerCollider;

    [HideInInspector]
    private AreaZone zone;
    [HideInInspector]
    public List<AcidPool> spawnedPools = new List<AcidPool>();

    /// <summary>
    /// Damage summed on the host since the last forced eat; it is set back to zero when the eat
    /// state is entered.
    /// </summary>
    private float damageTaken;
    /// <summary>
    /// Seconds since the last zone check; it returns to zero each time it reaches 10.
    /// </summary>
    private float zoneTimer;

    public override void Start()
    {
        base.Start();
        zone = GetBossZone();
    }

    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();
        if (Raft_Network.IsHost)
        {
            // While the boss is still in its start state, the zone check and eat timer below do
            // not advance.
            if(currentState == startState)
            {
                return;
            }

            AreaZone bossZone = GetBossZone();
            if(bossZone != null)
            {
                zoneTimer += Time.deltaTime;
                if(zoneTimer >= 10f)
                {
                    zoneTimer = 0;
                    // The warp happens only when the normalized distance is zero or below, the
                    // same test IsValidTarget uses to reject players.
                    if (bossZone.GetNormalizedDistanceToPoint(transform.position) <= 0f)
                    {
                        NavMeshAgent agent = GetComponent<NavMeshAgent>();
                        if (agent != null)
                        {
                            Vector3 centerOfZone = bossZone.GetCenterOfArea();
                            // Keeps the zone object's height rather than the area centre's, then
                            // snaps to the nearest NavMesh point within 2 units so Warp lands on
                            // the mesh.
                            centerOfZone.y = bossZone.transform.position.y;
                            centerOfZone = Helper.GetClosestPointOnNavMesh(centerOfZone, 2f);
                            agent.Warp(centerOfZone);
                        }
                    }
                }
            }

            bool switchToEatState = false;

            if(statesToIncreaseEatTimer.Contains(currentState))
            {
                eatTimer.DoUpdate(Time.deltaTime);
                // The timer runs in every state listed in statesToIncreaseEatTimer, but the switch
                // fires only in states also in canSwitchToEatStates; otherwise the expired timer
                // waits for such a state.
                if(eatTimer.IsTimeBeyondCooldown() && canSwitchToEatStates.Contains(currentState))
                {
					switchToEatState = true;
				}
			}

            // Example: with a threshold of 50, hits of 30 and 25 total 55 and force the eat state
            // from any state except dead or decay.
            if(damageTaken >= damageThreshold)
			{
				switchToEatState = true;
			}

            if(switchToEatState && currentState != decayState && currentState != deadState)
			{
				// Both triggers are cleared together, so a damage-driven switch also restarts the
				// eat timer.
				eatTimer.ResetTimer();
                damageTaken = 0f;
				ChangeState(eatState);
			}
        }
    }

    protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        if (Raft_Network.IsHost)
        {
            damageTaken += damage;
        }

        // A dead or decaying boss neither runs base damage handling nor spawns pools, though the
        // host still adds the damage to damageTaken.
        if(currentState != deadState && currentState != decayState)
        {
			base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);
			if(!networkBehaviour.networkEntity.IsInvurnerable)
			{
				CreateAcidPool(transform.position, 2f);
			}
		}
	}

    protected override void OnDeath(EntityType damageType)
    {
        base.OnDeath(damageType);
        if (Raft_Network.IsHost)
        {
            QuestProgressTracker.FinishQuestRPC(QuestType.Utopia_LarsKilled);
        }

        if(playerCollider != null)
		{
			playerCollider.SetActiveSafe(false);
		}
	}

    public AreaZone GetBossZone()
    {
        // The zone is cached on the first successful lookup; until the object of interest is
        // found, this returns null and looks again on the next call.
        if(zone == null)
        {
            Transform bossZone = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.Utopia_HyenaBossAreaZone);
            if (bossZone != null)
            {
                zone = bossZone.GetComponent<AreaZone>();
                return zone;
            }
        }
        else
		{
			return zone;
		}
        
        return null;
    }

    public bool IsValidTarget(Network_Player player)
    {
        if(player == null || player.PlayerScript.IsDead)
        {
            return false;
        }

        AreaZone checkZone = GetBossZone();
        if(checkZone.GetNormalizedDistanceToPoint(player.transform.position) <= 0f)
        {
			return false;
		}

        return true;
    }

    public AcidPool CreateAcidPool(Vector3 position, float size)
    {
        Vector3 poolSpawnPoint = position;
        if(GetBossZone() != null)
        {
            poolSpawnPoint.y = GetBossZone().transform.position.y;
        }
        // Example: with acidPoolDuration 9, duration is 3, so both Initialize calls get 6 and 3 as
        // their timing arguments; the damage area keeps the prefab's Y scale while the particles
        // scale on all axes.
        Vector3 endScale = new Vector3(size, acidPoolPrefab.transform.localScale.y, size);
        Vector3 minimumScale = new Vector3(1, endScale.y, 1);
        float duration = acidPoolDuration / 3;
        AcidPool acidPool = Instantiate<AcidPool>(acidPoolPrefab, poolSpawnPoint, Quaternion.identity);
        // The particle system is captured here so RemovePool can still reach it when the shrink
        // completes.
        ParticleSystem acidParticles = acidPool.particleShrink.GetComponentInChildren<ParticleSystem>();
        acidPool.damageAreaShrink.Initialize(endScale, minimumScale, duration * 2, duration);
        acidPool.particleShrink.Initialize(Vector3.one * size, Vector3.one, duration * 2, duration);
        acidPool.damageAreaShrink.OnShrinkComplete += () => RemovePool(acidPool, acidParticles);
        spawnedPools.Add(acidPool);

		return acidPool;
    }

    private void RemovePool(AcidPool acidPool, ParticleSystem acidParticles)
    {
        spawnedPools.Remove(acidPool);
		// Detaching lets the particles stop and be destroyed after 5 seconds, outliving the pool
		// object, which is destroyed after 1 second.
		acidParticles.transform.SetParentSafe(null);
        acidParticles.Stop();
        Destroy(acidParticles.gameObject, 5f);
        Destroy(acidPool.gameObject, 1f);
    }

	public override RGD_StateMachine GetStateMachineData()
	{
		return new RGD_StateMachine_HyenaBoss(this);
	}
}
