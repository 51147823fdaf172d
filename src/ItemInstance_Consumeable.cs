/*
 * What eating or drinking an item gives: hunger, thirst and oxygen, their bonus parts, whether it
 * is raw, the item left after use (an empty cup), and the sound.
 */
using System;

[Serializable]
public class ItemInstance_Consumeable
{
	public float HungerYield;
	public float BonusHungerYield;
	public float ThirstYield;
	public float BonusThirstYield;
	public float OxygenYield;
	public bool IsRaw;
	public FoodForm FoodForm;
	public FoodType FoodType;
	public Cost ItemAfterUse = new Cost();
	public string EventRef_ConsumeSound;

	public ItemInstance_Consumeable Clone()
	{
		ItemInstance_Consumeable clone = (ItemInstance_Consumeable)MemberwiseClone();
		clone.ItemAfterUse = new Cost(ItemAfterUse);
		return clone;
	}
}
