/*
 * Serializable entry pairing an item with a weight and a spawn-chance string.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomDropItem
{
	public Item_Base item;

	public float weight;

	public string spawnChance;
}
