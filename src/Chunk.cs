/*
 * Holds a chunk's world position and size, and picks random points on the X-Z plane around that
 * position.
 */
using System;
using UnityEngine;

public class Chunk
{
	public Vector3 GetRandomPoint()
	{
		Vector3 result = this.worldPosition;
		// Each axis offset is 0 to half the size, so the default 1000 gives up to 500.
		result.x += UnityEngine.Random.Range(0f, (float)this.size / 2f) * Helper.RandomOneMinus();
		result.z += UnityEngine.Random.Range(0f, (float)this.size / 2f) * Helper.RandomOneMinus();
		return result;
	}

	public Vector3 worldPosition = Vector3.zero;

	public uint size = 1000u;
}
