using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns box colliders into triangle meshes for the baked raft collision mesh: 8 corners and
/// 12 triangles per box.
/// </summary>
public static class CollisionConverting
{
	/// <summary> Triangles of one box over its corners, corner i at (x = i &amp; 1, y = i &amp; 2, z = i &amp; 4). </summary>
	public static readonly int[] CUBE_INDECIS = new int[]
	{
		0, 2, 3, 0, 3, 1, // back (z-)
		4, 5, 7, 4, 7, 6, // front (z+)
		0, 4, 6, 0, 6, 2, // left (x-)
		1, 3, 7, 1, 7, 5, // right (x+)
		2, 6, 7, 2, 7, 3, // top (y+)
		0, 1, 5, 0, 5, 4  // bottom (y-)
	};

	/// <summary>
	/// Appends the box's 8 corners, in the space of meshSpace, and its 36 indices.
	/// </summary>
	public static void ConstructMeshFromBox(List<Vector3> vertices, List<int> indices, BoxCollider box, Transform meshSpace)
	{
		int start = vertices.Count;
		Vector3 half = box.size * 0.5f;
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = box.center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
			vertices.Add(meshSpace.InverseTransformPoint(box.transform.TransformPoint(corner)));
		}
		for (int i = 0; i < CUBE_INDECIS.Length; i++)
		{
			indices.Add(start + CUBE_INDECIS[i]);
		}
	}
}
