/// <summary>
/// Food kinds None, SaltWater, Water and Food, numbered 0 to 3.
/// </summary>
public enum FoodType
{
	None,
	SaltWater,
	Water,
	Food
}
