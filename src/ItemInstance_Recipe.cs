/*
 * An item's recipe: its cost (NewCost, one entry per ingredient, each with alternative items), its
 * crafting category, whether it is learned (from the beginning, by research or by a blueprint),
 * and for a blueprint the items it reveals. A skin names the item it is a skin of.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemInstance_Recipe
{
	public CostMultiple[] NewCost = new CostMultiple[0];
	public CraftingCategory CraftingCategory;
	public bool Learned;
	public bool LearnedFromBeginning;
	public bool LearnedViaBlueprint;
	public bool HiddenInResearchTable;
	public bool IsBlueprint;
	public Item_Base[] BlueprintItems = new Item_Base[0];
	public Item_Base baseSkinItem;

	/// <summary>
	/// The unique indexes of the items a blueprint reveals.
	/// </summary>
	public List<int> GetBlueprintItemIndexes()
	{
		List<int> indexes = new List<int>();
		foreach (Item_Base item in BlueprintItems)
		{
			if (item != null)
			{
				indexes.Add(item.UniqueIndex);
			}
		}
		return indexes;
	}

	public ItemInstance_Recipe Clone()
	{
		return (ItemInstance_Recipe)MemberwiseClone();
	}
}
