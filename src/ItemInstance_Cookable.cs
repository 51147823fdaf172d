/*
 * What cooking an item gives (CookingResult), how long it takes and how many cooking slots it
 * fills.
 */
using System;

[Serializable]
public class ItemInstance_Cookable
{
	public Cost CookingResult = new Cost();
	public float CookingTime;
	public int CookingSlotsRequired = 1;

	public ItemInstance_Cookable Clone()
	{
		ItemInstance_Cookable clone = (ItemInstance_Cookable)MemberwiseClone();
		clone.CookingResult = new Cost(CookingResult);
		return clone;
	}
}
