/*
 * A player-counting area that damages the players inside it. Only the host gets a Network_Host to
 * deal damage through. A player who enters is hit at once through OnAddNewPlayer. Subclasses call
 * DamageEntitiesInArea for repeated hits. Each hit scales damage by the game mode's damage-area
 * multiplier, applies the debuff and plays a networked sound.
 */
using FMODUnity;
using Steamworks;
using UnityEngine;

public class DamageArea : AreaZone_PlayerCounter
{
	[SerializeField]
	private int damage = 10;

	[SerializeField]
	private SO_Buff debuff;

	[SerializeField]
	private EntityType damageType;
	
	[SerializeField]
	[EventRef]
	private string eventRef_DamageSound;

	protected Network_Host network_Host;

	private SoundManager soundManager;

	protected override void Start()
	{
		base.Start();
		soundManager = ComponentManager<SoundManager>.Value;
		// Clients mark the area as destroyed and keep no Network_Host. On the host, network_Host
		// is fetched instead.
		if (!Raft_Network.IsHost)
		{
			isConsideredDestroyed = true;
		}
		else
		{
			network_Host = ComponentManager<Network_Host>.Value;
		}
	}

	protected virtual void DamageEntitiesInArea()
	{
		if (!IsConsideredActive)
		{
			return;
		}
		for (int i = 0; i < playersInArea.Count; i++)
		{
			Network_Player network_Player = playersInArea[i];
			// Removes players that have been destroyed. The i-- keeps the next entry from being
			// skipped after the removal.
			if (network_Player == null)
			{
				playersInArea.RemoveAt(i);
				i--;
			}
			else
			{
				DamageEntity(network_Player);
			}
		}
	}

	protected virtual void DamageEntity(Network_Player player)
	{
		if (IsConsideredActive && !(player == null) && !player.PlayerScript.IsDead)
		{
			// Example: damage 10 with a multiplier of 1.5 deals 15.
			float num = (float)damage * GameModeValueManager.GetCurrentGameModeValue().specialEffectsVariables.damageAreaMultiplier;
			network_Host.DamageEntity(player.Stats, null, num, player.transform.position, Vector3.up, damageType, debuff);
			if (soundManager != null)
			{
				soundManager.PlayOneShotNetworked(eventRef_DamageSound, player.transform.position);
			}
		}
	}

	public virtual void ClearEntitiesFromArea()
	{
		playersInArea.Clear();
	}

	protected override void OnAddNewPlayer(Network_Player player)
	{
		base.OnAddNewPlayer(player);
		// The entering player is hit right after the base has recorded them.
		DamageEntity(player);
	}
}
