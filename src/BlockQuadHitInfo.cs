/*
 * Pairs a raycast hit with the block quad it found and a validity flag.
 */
using UnityEngine;

public struct BlockQuadHitInfo
{
	public bool valid;

	public BlockQuad quad;

	public RaycastHit hit;
}
