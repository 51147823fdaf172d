/*
 * One ingredient of a recipe: an amount of any of the listed items (items[0] is the main one, the
 * others are alternatives that count together).
 */
using System;

[Serializable]
public class CostMultiple
{
	public Item_Base[] items = new Item_Base[0];
	public int amount;

	public bool HasEnoughInInventory(Inventory inventory)
	{
		int count = 0;
		foreach (Item_Base item in items)
		{
			count += inventory.GetItemCount(item);
		}
		return count >= amount;
	}
}
