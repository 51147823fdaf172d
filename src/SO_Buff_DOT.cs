/*
 * A buff that deals (or, for heals, restores) TickDamage every TickRate seconds over its duration.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SO_Buff_DOT", menuName = "Buff DOT")]
public class SO_Buff_DOT : SO_Buff
{
	public float TickRate = 1f;
	public int TickDamage = 1;

	/// <summary>
	/// The damage of all ticks over the whole duration.
	/// </summary>
	public int TotalDotDamage
	{
		get { return TickRate > 0f ? Mathf.FloorToInt(BuffDuration / TickRate) * TickDamage : 0; }
	}

	public override Buff GetPlayerBuff()
	{
		if (BuffType == BuffType.Heal)
		{
			return new Buff_Heal_Player();
		}
		if (BuffType == BuffType.Poison || BuffType == BuffType.Radiation)
		{
			return new Buff_Poison_Player();
		}
		return new Buff_DOT();
	}

	public override Buff GetEnemyBuff()
	{
		if (BuffType == BuffType.Heal)
		{
			return new Buff_Heal();
		}
		if (BuffType == BuffType.Poison || BuffType == BuffType.Radiation)
		{
			return new Buff_Poison();
		}
		return new Buff_DOT();
	}
}
