// Stand-in for UnityEngine.AI: no navmesh is baked here, so queries find none (SamplePosition and
// CalculatePath answer false); NavMeshAgent holds its settings and destination and moves only by
// Warp/Move; NavMeshSurface and NavMeshLink hold their fields and build nothing.
namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial,
		PathInvalid
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
		public bool hit { get; set; }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] cornerPoints = new Vector3[0];

		public Vector3[] corners
		{
			get { return (Vector3[])cornerPoints.Clone(); }
		}

		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public void ClearCorners()
		{
			cornerPoints = new Vector3[0];
		}
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// <summary>
		/// With no navmesh this always returns false and leaves hit at the source point with
		/// infinite distance, whereas Unity returns true with the nearest navmesh point when one
		/// lies within maxDistance.
		/// </summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, distance = float.PositiveInfinity };
			return false;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.ClearCorners();
			path.status = NavMeshPathStatus.PathInvalid;
			return false;
		}

		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return false;
		}
	}

	public sealed class NavMeshData : Object
	{
	}

	public sealed class NavMeshAgent : Behaviour
	{
		Vector3 destinationField;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public bool isStopped { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public int areaMask { get; set; } = NavMesh.AllAreas;
		public Vector3 velocity { get; set; }
		public bool hasPath { get; private set; }
		public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathInvalid;
		public NavMeshPath path { get; set; } = new NavMeshPath();

		public bool pathPending
		{
			get { return false; }
		}

		// There is no baked navmesh for an agent to stand on.
		public bool isOnNavMesh
		{
			get { return false; }
		}

		public Vector3 destination
		{
			get { return destinationField; }
			set { SetDestination(value); }
		}

		public Vector3 pathEndPosition
		{
			get { return hasPath ? destinationField : transform.position; }
		}

		public float remainingDistance
		{
			get { return hasPath ? Vector3.Distance(transform.position, destinationField) : 0f; }
		}

		// Stores the destination as a straight path to it.
		public bool SetDestination(Vector3 target)
		{
			// Unity's SetDestination fails with an error for an agent that is not on a navmesh;
			// here it always succeeds, even though isOnNavMesh is false.
			destinationField = target;
			hasPath = true;
			pathStatus = NavMeshPathStatus.PathComplete;
			path = new NavMeshPath { cornerPoints = new[] { transform.position, target }, status = NavMeshPathStatus.PathComplete };
			return true;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath result)
		{
			return NavMesh.CalculatePath(transform.position, targetPosition, areaMask, result);
		}

		public void ResetPath()
		{
			hasPath = false;
			pathStatus = NavMeshPathStatus.PathInvalid;
			path = new NavMeshPath();
		}

		/// <summary>
		/// This always returns true and just sets the position, where Unity's Warp returns false if
		/// the point cannot be placed on a navmesh.
		/// </summary>
		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			ResetPath();
			return true;
		}

		/// <summary>
		/// The offset is applied as given, while Unity's Move keeps the agent on the navmesh.
		/// </summary>
		public void Move(Vector3 offset)
		{
			transform.position += offset;
		}
	}

	public class NavMeshSurface : Behaviour
	{
		public NavMeshData navMeshData { get; set; }
		public int agentTypeID { get; set; }
		public int defaultArea { get; set; }
		public LayerMask layerMask { get; set; } = Physics.AllLayers;
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
	}

	public class NavMeshLink : Behaviour
	{
		public int agentTypeID { get; set; }
		public Vector3 startPoint { get; set; } = new Vector3(0f, 0f, -2.5f);
		public Vector3 endPoint { get; set; } = new Vector3(0f, 0f, 2.5f);
		public float width { get; set; }
		public int area { get; set; }
	}
}
