/*
 * Serializable pair mapping an original object's name to a replacement prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectSwitcherConnection
{
	public string nameOfOriginal;

	public Transform newPrefab;
}
