/*
 * Which equipment slot an item is worn in (EquipSlotType.None for items that are not worn).
 */
using System;

[Serializable]
public class ItemInstance_Equipment
{
	public EquipSlotType EquipType;

	public ItemInstance_Equipment Clone()
	{
		return (ItemInstance_Equipment)MemberwiseClone();
	}
}
