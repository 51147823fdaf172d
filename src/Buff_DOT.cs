/*
 * Damage-over-time buff that adds the asset's tick damage into the shared result once per tick
 * interval and counts the elapsed ticks.
 */
using UnityEngine;

public class Buff_DOT : Buff
{
	protected SO_Buff_DOT buffAssetDot;

	private float tickTimer;

	private int elapsedTicks;

	public int TotalDamageDealt => elapsedTicks * buffAssetDot.TickDamage;

	public int TotalDamageRemaining => buffAssetDot.TotalDotDamage - TotalDamageDealt;

	public override void OnBuffApplied(BuffManager buffmanager, SO_Buff buffAsset)
	{
		base.OnBuffApplied(buffmanager, buffAsset);
		buffAssetDot = buffAsset as SO_Buff_DOT;
	}

	public override void UpdateBuff(BuffUpdateResult result)
	{
		base.UpdateBuff(result);
		tickTimer += Time.deltaTime;
		if (tickTimer >= buffAssetDot.TickRate)
		{
			// The timer is reset rather than reduced, so at most one tick happens per update and
			// time past the interval is dropped.
			tickTimer = 0f;
			result.damageTaken += buffAssetDot.TickDamage;
			OnTick();
		}
		// Only after the total is exceeded does the negative remainder reach the estimate. For
		// example, with a total of 20 and 5 per tick, five ticks leave -5.
		if (TotalDamageRemaining < 0)
		{
			result.estimatedDamage += TotalDamageRemaining;
		}
	}

	protected virtual void OnTick()
	{
		elapsedTicks++;
	}
}
