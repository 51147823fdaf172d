/*
 * Meshes and Euler rotation for one bitmask entry, and SO_TileBitmask sets its bitmaskIndex.
 */
using System;
using UnityEngine;

[Serializable]
public class TileBitmaskConnection
{
	public int bitmaskIndex;

	public Mesh[] meshes;

	public Vector3 eulerRotation;
}
