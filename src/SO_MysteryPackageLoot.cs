/*
 * Holds the items a mystery package can yield and picks one at random among those still learnable.
 * The two research-table helpers compare the list with the table's menu items and either log or
 * append hidden items that are missing from it. Candidates are filtered again on every call
 * through IsPossibleYieldItem, so results shrink as recipes are learned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MysteryPackageLoot", menuName = "Raft/MysterPackageLoot")]
public class SO_MysteryPackageLoot : ScriptableObject
{
	public void PrintMissingHiddenLoot()
	{
		foreach (ResearchMenuItem researchMenuItem in ComponentManager<Inventory_ResearchTable>.Value.GetMenuItems())
		{
			Item_Base item = researchMenuItem.GetItem();
			// Only research items flagged hidden count, and items already in the list are skipped.
			if (item.settings_recipe.HiddenInResearchTable && !this.possibleYield.Contains(item))
			{
				Debug.Log(item.UniqueName + " Does not exist in mysterypackage");
			}
		}
	}

	public void AddMissingHiddenLoot()
	{
		foreach (ResearchMenuItem researchMenuItem in ComponentManager<Inventory_ResearchTable>.Value.GetMenuItems())
		{
			Item_Base item = researchMenuItem.GetItem();
			if (item.settings_recipe.HiddenInResearchTable && !this.possibleYield.Contains(item))
			{
				// Appends at runtime to the asset's list, and duplicates are prevented by the
				// Contains check.
				this.possibleYield.Add(item);
				Debug.Log(" Adding " + item.UniqueName + "to mysterypackage");
			}
		}
	}

	public List<Item_Base> GetNonLearnedItemsFromPossibles()
	{
		List<Item_Base> list = new List<Item_Base>();
		foreach (Item_Base item_Base in this.possibleYield)
		{
			if (SO_MysteryPackageLoot.IsPossibleYieldItem(item_Base))
			{
				list.Add(item_Base);
			}
		}
		return list;
	}

	public static bool IsPossibleYieldItem(Item_Base item)
	{
		// Learned items and items visible in the research table never qualify.
		if (!item.settings_recipe.Learned && item.settings_recipe.HiddenInResearchTable)
		{
			if (item.settings_recipe.baseSkinItem != null)
			{
				Item_Base baseSkinItem = item.settings_recipe.baseSkinItem;
				// A skin is held back while its distinct base item is unlearned, visible in the
				// research table and not learned from the start. Otherwise the skin qualifies.
				if (!baseSkinItem.settings_recipe.Learned && baseSkinItem.UniqueIndex != item.UniqueIndex && !baseSkinItem.settings_recipe.HiddenInResearchTable && !baseSkinItem.settings_recipe.LearnedFromBeginning)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	public Item_Base GetRandomItemFromPossibles()
	{
		List<Item_Base> nonLearnedItemsFromPossibles = this.GetNonLearnedItemsFromPossibles();
		if (nonLearnedItemsFromPossibles.Count > 0)
		{
			// The upper bound is exclusive: a Count of 3 picks index 0, 1 or 2.
			int index = UnityEngine.Random.Range(0, nonLearnedItemsFromPossibles.Count);
			return nonLearnedItemsFromPossibles[index];
		}
		return null;
	}

	public bool HasUnlearnedLoot()
	{
		// Builds the full filtered list just to test whether it is empty.
		return this.GetNonLearnedItemsFromPossibles().Count > 0;
	}

	public List<Item_Base> possibleYield = new List<Item_Base>();
}
