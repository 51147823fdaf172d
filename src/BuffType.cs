/// <summary>
/// Buff effects, numbered from None (0) through DeathPrevention (8).
/// </summary>
public enum BuffType
{
	None,
	Poison,
	Heal,
	Radiation,
	Movement_Ground,
	Movement_Water,
	Invurnerability,
	Oxygen,
	DeathPrevention
}
