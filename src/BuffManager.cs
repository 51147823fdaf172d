/*
 * Owns the list of active buffs on one entity, player or enemy. AddBuff builds the right buff
 * variant from an asset and applies it. UpdateBuffs, which is called from outside, advances every
 * timer and removes expired buffs. It lets the remaining buffs add damage into a shared result,
 * then applies that damage scaled by the game mode. Ending a buff early only marks its timer
 * complete, and the removal itself happens on the next update.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffManager : MonoBehaviour
{
	[SerializeField]
	public List<Buff> buffs = new List<Buff>();

	private static SO_Buff[] allBuffAssets;

	private BuffUpdateResult result = new BuffUpdateResult();

	[HideInInspector]
	public Network_Player networkPlayer;

	[SerializeField]
	private Network_Entity entity;

	private Network_Host networkHost;

	private bool isAttachedToPlayer;

	public BuffUpdateResult BuffResult => result;

	/// <summary>
	/// Assets are loaded from Resources once, cached statically and searched linearly; negative or
	/// unknown indexes give null.
	/// </summary>
	public static SO_Buff GetBuffFromIndex(int uniqueBuffIndex)
	{
		if (uniqueBuffIndex < 0)
		{
			return null;
		}
		if (allBuffAssets == null)
		{
			allBuffAssets = Resources.LoadAll<SO_Buff>("BuffAssets");
		}
		SO_Buff[] array = allBuffAssets;
		foreach (SO_Buff sO_Buff in array)
		{
			if (sO_Buff.UniqueBuffIndex == uniqueBuffIndex)
			{
				return sO_Buff;
			}
		}
		return null;
	}

	protected virtual void Start()
	{
		networkPlayer = GetComponent<Network_Player>();
		networkHost = ComponentManager<Network_Host>.Value;
		isAttachedToPlayer = this is PlayerBuffManager;
	}

	public void UpdateBuffs()
	{
		// Without an entity to damage, buffs are neither timed nor expired.
		if (entity != null)
		{
			HandleBuffs();
		}
	}

	public virtual Buff AddBuff(SO_Buff buffAsset)
	{
		if (buffAsset == null)
		{
			return null;
		}
		// Existing buffs of the same type are refreshed even when the new buff is then rejected.
		// So a non-stacking buff with this flag extends the active one instead of adding a second.
		if (buffAsset.ResetDurationOnSameBuffType)
		{
			for (int i = 0; i < buffs.Count; i++)
			{
				Buff buff = buffs[i];
				if (buff != null && buff.Asset.BuffType == buffAsset.BuffType)
				{
					buff.ResetDuration();
				}
			}
		}
		if (!buffAsset.CanStack && BuffTypeIsAlreadyActive(buffAsset.BuffType))
		{
			return null;
		}
		// Player managers get the player variant of the buff, others get the enemy variant.
		Buff buff2 = (isAttachedToPlayer ? buffAsset.GetPlayerBuff() : buffAsset.GetEnemyBuff());
		buff2.OnBuffApplied(this, buffAsset);
		buffs.Add(buff2);
		bool flag = false;
		bool flag2 = false;
		bool flag3 = false;
		bool flag4 = false;
		for (int j = 0; j < buffs.Count; j++)
		{
			if (buffs[j].Asset.BuffType == BuffType.Movement_Ground)
			{
				flag = true;
			}
			else if (buffs[j].Asset.BuffType == BuffType.Movement_Water)
			{
				flag2 = true;
			}
			else if (buffs[j].Asset.BuffType == BuffType.Oxygen)
			{
				flag3 = true;
			}
			else if (buffs[j].Asset.BuffType == BuffType.DeathPrevention)
			{
				flag4 = true;
			}
		}
		// The achievement needs all four of these types active at the same time.
		if (flag && flag2 && flag3 && flag4)
		{
			AchievementHandler.UnlockAchievement(AchievementType.ach_allFoodBuffs);
		}
		return buff2;
	}

	public virtual void RemoveBuffDuration(BuffType buffType)
	{
		foreach (Buff buff in buffs)
		{
			if (buff.Asset.BuffType == buffType)
			{
				// Only the first matching buff is ended, and it is removed on the next HandleBuffs
				// pass.
				buff.SetDurationComplete();
				break;
			}
		}
	}

	public void ClearBuffs()
	{
		if (buffs == null)
		{
			return;
		}
		for (int i = 0; i < buffs.Count; i++)
		{
			Buff buff = buffs[i];
			if (buff != null)
			{
				buff.SetDurationComplete();
			}
		}
	}

	private void HandleBuffs()
	{
		// The result is reset on each pass, so it holds only this pass's ticks.
		result.Clear();
		for (int i = 0; i < buffs.Count; i++)
		{
			Buff buff = buffs[i];
			if (buff == null || !buff.UpdateTimer())
			{
				buff?.OnBuffRemoved(this);
				buffs.RemoveAt(i);
				// Stepping back keeps the buff that moved into slot i from being skipped.
				i--;
			}
			else
			{
				buff.UpdateBuff(result);
			}
		}
		if (result.damageTaken == 0)
		{
			return;
		}
		// Scaling floors toward negative infinity: 5 with multiplier 0.5 gives 2, while -5 gives
		// -3.
		result.damageTaken = Mathf.FloorToInt((float)result.damageTaken * GameModeValueManager.GetCurrentGameModeValue().specialEffectsVariables.damageOverTimeMultiplier);
		// Negative totals are applied directly on every peer; positive damage is sent only by the
		// host, through Network_Host.
		if (result.damageTaken < 0)
		{
			entity.Damage(result.damageTaken, Vector3.zero, Vector3.up, EntityType.None);
		}
		else if (Raft_Network.IsHost)
		{
			networkHost.DamageEntity(entity, null, result.damageTaken, entity.transform.position, Vector3.up, EntityType.None);
		}
	}

	private bool BuffTypeIsAlreadyActive(BuffType buffType)
	{
		for (int i = 0; i < buffs.Count; i++)
		{
			Buff buff = buffs[i];
			if (buff != null && !(buff.Asset == null) && buff.Asset.BuffType == buffType)
			{
				return true;
			}
		}
		return false;
	}
}
