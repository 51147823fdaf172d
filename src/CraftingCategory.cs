/// <summary>
/// Twelve crafting categories, with numeric values following declaration order from Tools (0).
/// </summary>
public enum CraftingCategory
{
	Tools,
	Other,
	Resources,
	Decorations,
	Equipment,
	Nothing,
	FoodWater,
	Navigation,
	CreativeMode,
	Hidden,
	Weapons,
	Skin
}
