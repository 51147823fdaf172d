/*
 * A hit box that damages the local player when a collider enters it, or when it is switched on
 * with an immediate check. Start sets actualDamage from damage, scaled by the difficulty
 * multiplier when aiTypeBase is set. A hit can block further hits, which come back after
 * resetCanDamageTime if that is above zero. It also plays sound and particles, reports kills by an
 * AI parent to analytics and raises OnDamage for DamageBoxComponent add-ons.
 */
using System;
using UnityEngine;

public class DamageBox : MonoBehaviour
{
	public Action<Network_Player> OnDamage;

	private bool canDamage = true;

	[SerializeField]
	private Collider[] colliders;

	[SerializeField]
	protected int damage;

	[SerializeField]
	private string entityTag = "Player";

	[SerializeField]
	private EntityType entityType = EntityType.Enemy;	
	
	[SerializeField]
	private AI_NetworkBehaviourType aiTypeBase = AI_NetworkBehaviourType.None;

	[SerializeField]
	private bool disableDamageOnDamageDealt = true;

	[SerializeField]
	private int actualDamage;

	[SerializeField]
	private bool dealDamageInPeacefull = true;

    [SerializeField]
    private float resetCanDamageTime = 0f;

	[SerializeField]
	private ParticleSystem damageParticles;
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_damage;

	protected Raft_Network network;

	public bool CanDamage
	{
		get
		{
			return canDamage;
		}
		set
		{
			canDamage = value;
		}
	}

	protected virtual void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		// Example: damage 10 with a multiplier of 1.25 gives CeilToInt(12.5) = 13. If no variables
		// are found, actualDamage keeps its serialized value.
		if (aiTypeBase != AI_NetworkBehaviourType.None)
		{
			EntityVariables entityVariables = GameModeValueManager.GetDifficultyEntityVariableFromAINetworkBehaviourType(aiTypeBase);
			if (entityVariables != null)
			{
				SetDamageAmount(Mathf.CeilToInt((float)damage * entityVariables.damageMultiplier));
			}
		}
		else if (aiTypeBase == AI_NetworkBehaviourType.None)
		{
			SetDamageAmount(damage);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		DamageEntity(other);
	}

	public void SetDamageAmount(int damage)
	{
		actualDamage = damage;
	}

	public void SetDamageBoxActive(bool value, bool checkCollisionImmediatly = false)
	{
		CanDamage = value;
		Collider[] array = colliders;
		foreach (Collider collider in array)
		{
			collider.enabled = value;
			// Only when the box is being switched on with an immediate check does it test players
			// already overlapping the box, without waiting for a trigger event.
			if (!checkCollisionImmediatly || !CanDamage)
			{
				continue;
			}
			Collider[] collisions = Helper.GetCollisions(collider as BoxCollider, LayerMasks.MASK_Players, 1f);
			foreach (Collider col in collisions)
			{
				// Stops at the first player this collider hits.
				if (DamageEntity(col))
				{
					break;
				}
			}
		}
	}

	private bool DamageEntity(Collider col)
	{
		// The tag and the Network_Player must be on the same collider object.
		if (CanDamage && col.CompareTag(entityTag))
		{
			Network_Player component = col.GetComponent<Network_Player>();
			if (component != null)
			{
				return HandleDamagePlayer(component);
			}
		}
		return false;
	}

	protected virtual bool HandleDamagePlayer(Network_Player player)
	{
		if (player != null)
		{
			// Only the local player takes damage on this machine, and not within 5 seconds of
			// respawning. True is returned for any non-null player even when no damage was dealt.
			if (player.IsLocalPlayer && Time.time - player.PlayerScript.respawnTimeStamp > 5f)
			{
				if (disableDamageOnDamageDealt)
				{
					// CanDamage is cleared before the damage is dealt. CancelInvoke restarts the
					// reset delay instead of queueing a second one.
					CanDamage = false;
					if (resetCanDamageTime > 0.0f)
					{
						CancelInvoke("ResetCanDamage");
						Invoke("ResetCanDamage", resetCanDamageTime);
					}
				}
				bool flag = true;
				// In Peaceful mode with dealDamageInPeacefull off, no damage is dealt, but
				// CanDamage is still cleared and OnDamage still fires.
				if (!dealDamageInPeacefull && GameModeValueManager.GetCurrentGameModeValue().gameMode == GameMode.Peaceful)
				{
					flag = false;
				}
				if (flag)
				{
					network.hostNetwork.DamageEntity(player.Stats, null, actualDamage, Vector3.zero, Vector3.zero, entityType, null);
					// Kills are reported only when an AI_NetworkBehaviour is found in a parent.
					if (player.Stats.IsDead)
					{
						AI_NetworkBehaviour componentInParent = GetComponentInParent<AI_NetworkBehaviour>();
						if (componentInParent != null)
						{
							AnalyticsHelper.CustomEventString(AnalyticsEvent.ANIMAL_KILLPLAYER, new System.Collections.Generic.Dictionary<string, object>
							{
								{ "AnimalType", componentInParent.behaviourType }
							});
						}
					}
					FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_damage, base.transform.position);
					if (damageParticles != null)
					{
						damageParticles.Play();
					}
				}
				if (OnDamage != null)
				{
					OnDamage(player);
				}
			}
			return true;
		}
		return false;
	}

    private void ResetCanDamage()
    {
		CanDamage = true;
    }
}
