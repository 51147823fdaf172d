/*
 * A row of cost widgets (UI_Cost): ShowCost shows one widget per cost with the local player's
 * count of that item, making more widgets from the prefab as needed and hiding the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class CostCollection : MonoBehaviour
{
	public UI_Cost costPrefab;
	public Transform costParent;

	private List<UI_Cost> costBoxes = new List<UI_Cost>();

	public void ShowCost(IEnumerable<Cost> costs)
	{
		PlayerInventory inventory = ComponentManager<PlayerInventory>.Value;
		int shown = 0;
		if (costs != null)
		{
			foreach (Cost cost in costs)
			{
				if (cost == null || cost.item == null)
				{
					continue;
				}
				if (shown >= costBoxes.Count)
				{
					costBoxes.Add(Instantiate(costPrefab, costParent != null ? costParent : transform));
				}
				UI_Cost box = costBoxes[shown];
				box.gameObject.SetActive(true);
				box.Refresh(cost, inventory != null ? inventory.GetItemCount(cost.item) : 0);
				shown++;
			}
		}
		for (int i = shown; i < costBoxes.Count; i++)
		{
			costBoxes[i].gameObject.SetActive(false);
		}
	}
}
