/*
 * Shows one model out of a list of item models: the one that belongs to a given item (or list
 * index), with every other model hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemObjectEnabler : MonoBehaviour
{
	[SerializeField]
	private List<ItemModelConnection> connections = new List<ItemModelConnection>();

	public List<ItemModelConnection> GetObjectConnections()
	{
		return connections;
	}

	public bool DoesAcceptItem(Item_Base item)
	{
		return GetModelFromItem(item) != null;
	}

	public GameObject GetModelFromItem(Item_Base item)
	{
		if (item == null)
		{
			return null;
		}
		foreach (ItemModelConnection connection in connections)
		{
			if (connection.item != null && connection.item.UniqueIndex == item.UniqueIndex)
			{
				return connection.model;
			}
		}
		return null;
	}

	public void ActivateModel(Item_Base item)
	{
		DeActivateAllModels();
		GameObject model = GetModelFromItem(item);
		if (model != null)
		{
			model.SetActive(true);
		}
	}

	public void ActivateModel(int index)
	{
		DeActivateAllModels();
		if (index >= 0 && index < connections.Count && connections[index].model != null)
		{
			connections[index].model.SetActive(true);
		}
	}

	public void DeActivateAllModels()
	{
		foreach (ItemModelConnection connection in connections)
		{
			if (connection.model != null)
			{
				connection.model.SetActive(false);
			}
		}
	}
}
