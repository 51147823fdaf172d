/*
 * Whether the player's stats are above (Good) or below (Bad) the well-being limit.
 */
public enum WellBeing
{
	Good,
	Bad
}
