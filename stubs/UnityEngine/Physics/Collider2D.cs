// Stand-in for UnityEngine.Collider2D, BoxCollider2D and CompositeCollider2D: settings only, no 2D physics world.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public bool usedByComposite { get; set; }

		// No 2D shapes are built, so no point lies inside.
		public bool OverlapPoint(Vector2 point)
		{
			return false;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class CompositeCollider2D : Collider2D
	{
		public int pathCount => 0;
		public int pointCount => 0;

		public void GenerateGeometry()
		{
		}

		public int GetPath(int index, Vector2[] points)
		{
			return 0;
		}

		public int GetPath(int index, List<Vector2> points)
		{
			points.Clear();
			return 0;
		}
	}
}
