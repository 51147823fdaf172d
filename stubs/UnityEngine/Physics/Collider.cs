// Stand-in for UnityEngine.Collider, its shapes (Box, Sphere, Capsule, Mesh, Terrain) and PhysicMaterial:
// the shapes keep their settings and give world bounds from their transform; they take part in no simulation.
using System;

namespace UnityEngine
{
	public enum PhysicMaterialCombine
	{
		Average = 0,
		Minimum = 2,
		Multiply = 1,
		Maximum = 3
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
		public float bounciness { get; set; }
		public PhysicMaterialCombine frictionCombine { get; set; }
		public PhysicMaterialCombine bounceCombine { get; set; }

		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; } = 0.01f;
		public PhysicMaterial sharedMaterial { get; set; }

		/// <summary>
		/// Returns and sets the shared material itself, so edits reach every collider sharing it;
		/// Unity's getter first gives the collider its own copy of a shared material.
		/// </summary>
		public PhysicMaterial material
		{
			get => sharedMaterial;
			set => sharedMaterial = value;
		}

		public Rigidbody attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody>() : null;

		// World-space axis-aligned bounds of the shape.
		public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);

		public Vector3 ClosestPoint(Vector3 position)
		{
			return Physics.ClosestPoint(position, this, transform.position, transform.rotation);
		}

		/// <summary>
		/// Never reports a hit; Unity tests the ray against this collider's shape.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			return false;
		}

		// World bounds of a local box under this collider's transform.
		protected Bounds LocalBoxToWorld(Vector3 localCenter, Vector3 localSize)
		{
			Transform t = transform;
			if (t == null)
			{
				return new Bounds(localCenter, localSize);
			}
			Vector3 half = localSize * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(localCenter), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = localCenter + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				b.Encapsulate(t.TransformPoint(corner));
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds => LocalBoxToWorld(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				if (transform == null)
				{
					return new Bounds(center, Vector3.one * radius * 2f);
				}
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				return new Bounds(transform.TransformPoint(center), Vector3.one * r * 2f);
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// 0 = X, 1 = Y, 2 = Z axis.
		public int direction { get; set; } = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2f;
				size[direction] = Mathf.Max(height, radius * 2f);
				return LocalBoxToWorld(center, size);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null)
				{
					return base.bounds;
				}
				Bounds local = sharedMesh.bounds;
				return LocalBoxToWorld(local.center, local.size);
			}
		}
	}

	/// <summary>
	/// Has no bounds override, so it gets the base zero-size box at its position whatever its
	/// terrainData, unlike Unity, whose bounds cover the terrain.
	/// </summary>
	public class TerrainCollider : Collider
	{
		public TerrainData terrainData { get; set; }
	}
}
