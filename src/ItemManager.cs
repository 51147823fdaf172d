/*
 * Keeps a static cache of the Item_Base assets loaded from the Resources folder "IItems" and
 * answers lookups by unique index, unique name or name substring. The lookups that go through
 * LoadAllItems fill the cache on first use, so Initialize only loads early. UniqueNameToIndex and
 * UniqueIndexToName loop over the cache without loading, so they need it filled first.
 * GetBuildableItems returns an empty list until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemManager
{
	public static void Initialize()
	{
		ItemManager.LoadAllItems();
	}

	public static int UniqueNameToIndex(string uniqueItemName)
	{
		foreach (Item_Base item_Base in ItemManager.allAvailableItems)
		{
			if (item_Base.UniqueName == uniqueItemName)
			{
				return item_Base.UniqueIndex;
			}
		}
		// -1 means no item has that name. GetItemByIndex treats any negative index as none.
		return -1;
	}

	public static string UniqueIndexToName(int uniqueIndex)
	{
		foreach (Item_Base item_Base in ItemManager.allAvailableItems)
		{
			if (item_Base.UniqueIndex == uniqueIndex)
			{
				return item_Base.UniqueName;
			}
		}
		// An empty string means no item has that index.
		return string.Empty;
	}

	public static Item_Base GetItemByIndex(int uniqueIndex)
	{
		// Negative indexes return null before any loading, so a -1 from UniqueNameToIndex maps to
		// null.
		if (uniqueIndex < 0)
		{
			return null;
		}
		if (ItemManager.allAvailableItems == null)
		{
			ItemManager.LoadAllItems();
		}
		// The first match in load order wins if indexes repeat. Null if none matches.
		return ItemManager.allAvailableItems.FirstOrDefault((Item_Base i) => i.UniqueIndex == uniqueIndex);
	}

	public static Item_Base GetItemByName(string uniqueName)
	{
		if (ItemManager.allAvailableItems == null)
		{
			ItemManager.LoadAllItems();
		}
		if (string.IsNullOrEmpty(uniqueName))
		{
			return null;
		}
		return ItemManager.allAvailableItems.FirstOrDefault((Item_Base i) => i.UniqueName == uniqueName);
	}

	public static Item_Base GetItemByNameContains(string nameContains, string excludeItemsContainingThis = null)
	{
		if (ItemManager.allAvailableItems == null)
		{
			ItemManager.LoadAllItems();
		}
		if (string.IsNullOrEmpty(nameContains))
		{
			return null;
		}
		// Case-insensitive substring match that skips items with buildable prefabs that are not
		// placeable.
		if (string.IsNullOrEmpty(excludeItemsContainingThis))
		{
			return ItemManager.allAvailableItems.FirstOrDefault((Item_Base i) => i.UniqueName.Contains(nameContains, StringComparison.OrdinalIgnoreCase) && (!i.settings_buildable.HasBuildablePrefabs || i.settings_buildable.Placeable));
		}
		// Also drops names containing the exclusion text, e.g. "wall" excluding "window" passes
		// only wall names without "window".
		return ItemManager.allAvailableItems.FirstOrDefault((Item_Base i) => i.UniqueName.Contains(nameContains, StringComparison.OrdinalIgnoreCase) && !i.UniqueName.Contains(excludeItemsContainingThis, StringComparison.OrdinalIgnoreCase) && (!i.settings_buildable.HasBuildablePrefabs || i.settings_buildable.Placeable));
	}

	public static List<Item_Base> GetBuildableItems()
	{
		List<Item_Base> list = new List<Item_Base>();
		if (ItemManager.allAvailableItems != null)
		{
			for (int i = 0; i < ItemManager.allAvailableItems.Count; i++)
			{
				if (ItemManager.allAvailableItems[i].settings_buildable.HasBuildablePrefabs)
				{
					list.Add(ItemManager.allAvailableItems[i]);
				}
			}
		}
		return list;
	}

	public static List<Item_Base> GetAllItems()
	{
		ItemManager.LoadAllItems();
		// Returns the cache list itself, so changes made by callers alter the shared cache.
		return ItemManager.allAvailableItems;
	}

	private static void LoadAllItems()
	{
		// Reloads while the list is null or empty, so an empty Resources result is retried on the
		// next call.
		if (ItemManager.allAvailableItems == null || ItemManager.allAvailableItems.Count == 0)
		{
			ItemManager.allAvailableItems = Resources.LoadAll<Item_Base>("IItems").ToList<Item_Base>();
		}
	}

	private static List<Item_Base> allAvailableItems;
}
