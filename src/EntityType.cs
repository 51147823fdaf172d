/// <summary>
/// Entity kinds, from None (0) through Other (5), including FallDamage and Environment.
/// </summary>
public enum EntityType
{
	None,
	Player,
	Enemy,
	FallDamage,
	Environment,
	Other
}
