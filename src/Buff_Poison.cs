/*
 * Buff that adds its asset's tick damage into the shared result every tick interval and gives
 * subclasses TickDamage as a per-tick hook.
 */
using System;
using UnityEngine;

[Serializable]
public class Buff_Poison : Buff
{
	private SO_Buff_DOT buffAssetDot;

	private float tickTimer;

	public override void OnBuffApplied(BuffManager buffmanager, SO_Buff buffAsset)
	{
		base.OnBuffApplied(buffmanager, buffAsset);
		buffAssetDot = buffAsset as SO_Buff_DOT;
	}

	public override void UpdateBuff(BuffUpdateResult result)
	{
		base.UpdateBuff(result);
		// The cast in OnBuffApplied gives null for assets that are not SO_Buff_DOT. Such a buff
		// deals no damage and only runs its timer.
		if (!(buffAssetDot == null))
		{
			tickTimer += Time.deltaTime;
			if (tickTimer >= buffAssetDot.TickRate)
			{
				tickTimer = 0f;
				result.damageTaken += buffAssetDot.TickDamage;
				TickDamage();
			}
		}
	}

	protected virtual void TickDamage()
	{
	}
}
