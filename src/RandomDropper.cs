/*
 * Picks random loot: each entry has an item and a weight (its chance relative to the others).
 * GetRandomItem picks one; GetRandomItems picks between minAmount and maxAmount of them.
 */
using System;
using UnityEngine;

public class RandomDropper : MonoBehaviour
{
	[Serializable]
	public class RandomItem
	{
		public Item_Base item;
		public float weight = 1f;
	}

	public RandomItem[] items = new RandomItem[0];
	public int minAmount = 1;
	public int maxAmount = 1;

	public Item_Base GetRandomItem()
	{
		float total = 0f;
		foreach (RandomItem entry in items)
		{
			total += Mathf.Max(0f, entry.weight);
		}
		if (total <= 0f)
		{
			return null;
		}
		float pick = UnityEngine.Random.Range(0f, total);
		foreach (RandomItem entry in items)
		{
			float weight = Mathf.Max(0f, entry.weight);
			if (pick < weight)
			{
				return entry.item;
			}
			pick -= weight;
		}
		return items[items.Length - 1].item;
	}

	public Item_Base[] GetRandomItems()
	{
		int count = UnityEngine.Random.Range(minAmount, maxAmount + 1);
		Item_Base[] result = new Item_Base[Mathf.Max(0, count)];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = GetRandomItem();
		}
		return result;
	}
}
