/*
 * Pairs an item with the model (GameObject) that shows it: in a hand, on a cooking slot, as a
 * throwable's prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemModelConnection
{
	public Item_Base item;
	public GameObject model;
}
