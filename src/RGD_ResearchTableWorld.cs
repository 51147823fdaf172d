/*
 * What the world has researched, shared by all research tables: the indexes of the researched items
 * (blueprints included) and of the learned recipes. Restoring researches and learns them again
 * locally, without network messages.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RGD_ResearchTableWorld
{
	public int[] researchedItemIndexes;

	public int[] learnedItemIndexes;

	public RGD_ResearchTableWorld(Inventory_ResearchTable researchTable)
	{
		List<int> researched = new List<int>();
		List<int> learned = new List<int>();
		if (researchTable != null)
		{
			foreach (Item_Base item in researchTable.GetResearchedItems())
			{
				researched.Add(item.UniqueIndex);
			}
			foreach (ResearchMenuItem menuItem in researchTable.GetMenuItems())
			{
				if (menuItem.Learned)
				{
					learned.Add(menuItem.GetItem().UniqueIndex);
				}
			}
		}
		researchedItemIndexes = researched.ToArray();
		learnedItemIndexes = learned.ToArray();
	}

	public void RestoreResearchTableWorld(Inventory_ResearchTable researchTable)
	{
		if (researchTable == null)
		{
			return;
		}
		foreach (int index in researchedItemIndexes)
		{
			Item_Base item = ItemManager.GetItemByIndex(index);
			if (item != null)
			{
				researchTable.Research(item);
			}
		}
		foreach (int index in learnedItemIndexes)
		{
			foreach (ResearchMenuItem menuItem in researchTable.GetMenuItems())
			{
				if (!menuItem.Learned && menuItem.GetItem().UniqueIndex == index)
				{
					menuItem.Learn();
					break;
				}
			}
		}
	}
}
