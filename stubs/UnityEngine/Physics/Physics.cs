// Stand-in for UnityEngine.Physics and its query types: no physics world is simulated here, so a ray
// finds the nearest collider whose bounds it enters (RaycastAll each one), every other cast finds
// nothing, and OverlapSphere and OverlapBox find the enabled colliders whose bounds reach into the
// shape (CheckSphere and CheckBox answer whether they find any); settings and ignore pairs are kept so
// the game can read them back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2,
		ContinuousSpeculative = 3
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		CollidedSides = 1,
		Above = 2,
		CollidedAbove = 2,
		Below = 4,
		CollidedBelow = 4
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Vector3 barycentricCoordinate { get; set; }
		public int triangleIndex { get; set; }
		public Vector2 textureCoord { get; set; }
		public Vector2 textureCoord2 { get; set; }
		public Vector2 lightmapCoord { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		private static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		private static readonly int[] ignoredLayerMasks = new int[32];

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static float defaultContactOffset { get; set; } = 0.01f;
		public static float bounceThreshold { get; set; } = 2f;
		public static float sleepThreshold { get; set; } = 0.005f;
		public static int defaultSolverIterations { get; set; } = 6;
		public static int defaultSolverVelocityIterations { get; set; } = 1;
		public static float defaultMaxAngularSpeed { get; set; } = 7f;
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesHitBackfaces { get; set; }
		public static bool autoSimulation { get; set; } = true;
		public static bool autoSyncTransforms { get; set; }

		/// <summary>
		/// Does nothing here; Unity bakes the mesh's collision data.
		/// </summary>
		public static void BakeMesh(int meshID, bool convex)
		{
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore)
			{
				ignoredPairs.Add((collider1, collider2));
				ignoredPairs.Add((collider2, collider1));
			}
			else
			{
				ignoredPairs.Remove((collider1, collider2));
				ignoredPairs.Remove((collider2, collider1));
			}
		}

		// Raycasts
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// Always false, even where the overload with hitInfo below finds a bounds hit; in
			// Unity both overloads run the same query.
			return false;
		}

		// The nearest of RaycastAll's hits.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			foreach (RaycastHit hit in RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
			{
				if (hitInfo.collider == null || hit.distance <= hitInfo.distance)
				{
					hitInfo = hit;
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>
		/// Both Ray overloads never hit here, unlike the origin-and-direction ones that search
		/// collider bounds; Unity runs the same query for both forms.
		/// </summary>
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			return false;
		}

		// Every enabled collider on the mask whose bounds the ray enters (one it starts inside is not hit).
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Ray ray = new Ray(origin, direction);
			foreach (Collider collider in Overlapping(layerMask, queryTriggerInteraction, bounds => !bounds.Contains(origin)))
			{
				if (collider.bounds.IntersectRay(ray, out float distance) && distance <= maxDistance)
				{
					// The normal is the reversed ray direction, not the surface normal Unity
					// reports, and the hit lies on the bounds box rather than on the shape.
					hits.Add(new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance), normal = -ray.direction });
				}
			}
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// Empty for every ray, unlike the origin-and-direction overload above; Unity returns
			// the same hits for both forms.
			return new RaycastHit[0];
		}

		/// <summary>
		/// Both Linecast overloads always report no hit; Unity casts a ray from start to end.
		/// </summary>
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			return false;
		}

		// Sphere casts
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			return false;
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			return false;
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new RaycastHit[0];
		}

		// Box casts
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			return false;
		}

		// Overlaps and checks
		// The enabled colliders of active objects on the mask whose bounds reach into the sphere.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Overlapping(layerMask, queryTriggerInteraction, bounds => Vector3.Distance(bounds.ClosestPoint(position), position) <= radius);
		}

		// The same for a box, taken axis-aligned.
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Bounds box = new Bounds(center, halfExtents * 2f);
			return Overlapping(layerMask, queryTriggerInteraction, bounds => bounds.Intersects(box));
		}

		static Collider[] Overlapping(int layerMask, QueryTriggerInteraction queryTriggerInteraction, Func<Bounds, bool> reaches)
		{
			bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			List<Collider> found = new List<Collider>();
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (collider.enabled && (triggers || !collider.isTrigger) && (layerMask & (1 << collider.gameObject.layer)) != 0 && reaches(collider.bounds))
				{
					found.Add(collider);
				}
			}
			return found.ToArray();
		}

		public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// Always empty; Unity returns the colliders touching the capsule.
			return new Collider[0];
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction).Length > 0;
		}

		// The point on the collider (placed at position/rotation) nearest to point; the point itself when inside.
		public static Vector3 ClosestPoint(Vector3 point, Collider collider, Vector3 position, Quaternion rotation)
		{
			Vector3 scale = collider.transform != null ? collider.transform.lossyScale : Vector3.one;
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			if (collider is BoxCollider box)
			{
				Vector3 half = Vector3.Scale(box.size * 0.5f, scale);
				Vector3 c = Vector3.Scale(box.center, scale);
				Vector3 p = Vector3.Max(c - half, Vector3.Min(c + half, local));
				return position + rotation * p;
			}
			if (collider is SphereCollider sphere)
			{
				float radius = sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
				Vector3 c = Vector3.Scale(sphere.center, scale);
				Vector3 offset = local - c;
				if (offset.sqrMagnitude <= radius * radius)
				{
					return point;
				}
				return position + rotation * (c + offset.normalized * radius);
			}
			// Capsule, mesh and any other collider type fall back to the collider's own world
			// bounds, ignoring position and rotation; Unity works out the point on capsule and
			// convex mesh shapes at the given pose.
			return collider.bounds.ClosestPoint(point);
		}
	}
}
