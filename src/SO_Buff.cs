/*
 * A buff asset (loaded by BuffManager from Resources "BuffAssets"): how long it lasts, how it is
 * shown, whether it stacks, and what it changes on the local player (movement speed on ground and
 * in water, invulnerability, death prevention, oxygen use). GetPlayerBuff/GetEnemyBuff make the
 * running buff for a player or an enemy: poison and radiation tick damage, everything else is a
 * plain timed buff.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SO_Buff", menuName = "Buff")]
public class SO_Buff : ScriptableObject
{
	public int UniqueBuffIndex;
	public BuffType BuffType;
	public BuffDisplayType BuffDisplayType;
	public float BuffDuration = 10f;
	public bool CanStack;
	public bool ResetDurationOnSameBuffType = true;

	public bool ModifyMovementSpeed;
	public float GroundMovementModifier;
	public float WaterMovementModifier;
	public bool ApplyInvurnerability;
	public bool ApplyDeathPrevention;
	public bool ModifyOxygen;
	public float OxygenModifier = 1f;

	public string eventRef_sound;

	public virtual Buff GetPlayerBuff()
	{
		if (BuffType == BuffType.Poison || BuffType == BuffType.Radiation)
		{
			return new Buff_Poison_Player();
		}
		return new Buff();
	}

	public virtual Buff GetEnemyBuff()
	{
		if (BuffType == BuffType.Poison || BuffType == BuffType.Radiation)
		{
			return new Buff_Poison();
		}
		return new Buff();
	}
}
