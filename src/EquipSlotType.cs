/// <summary>
/// Equip slots with explicit values 0, 1, 2, 4, 6, 7 and 8; values 3 and 5 are unassigned.
/// </summary>
public enum EquipSlotType
{
	None,
	Feet,
	Head,
	Chest = 4,
	Backpack = 6,
	ZiplineTool = 7,
	OxygenBottle = 8
}
