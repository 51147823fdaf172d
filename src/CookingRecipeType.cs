/// <summary>
/// Cooking recipe kinds: CookingPot (0) and Juicer (1).
/// </summary>
public enum CookingRecipeType
{
	CookingPot,
	Juicer
}
