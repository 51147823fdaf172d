/*
 * Maps a set of bitmask values to one collider prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class PipeColliderConnection
{
	public bool ContainsBitmaskValue(int bitmaskValue)
	{
		// Linear scan. An empty array gives false.
		for (int i = 0; i < this.bitmaskValues.Length; i++)
		{
			if (this.bitmaskValues[i] == bitmaskValue)
			{
				return true;
			}
		}
		return false;
	}

	public int[] bitmaskValues;

	public GameObject colliderPrefab;
}
