/*
 * Builds and tracks rope-like paths between pairs of MeshPathBase objects. A static list of
 * MeshPathConnection entries is shared by every instance and emptied on the Cleanup scene event.
 * It answers lookups by path or by base pair, and removal destroys the path's GameObject.
 * CreateMeshPath refuses a pair that is already connected and spawns a copy of the first base's
 * path prefab. CreatePath then samples a curve between the two connect points in the new object's
 * local space and turns those points into a five-strip box mesh, used for rendering and, at a
 * scaled width, for collision.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshPath : MonoBehaviour, SceneEventInterface
{
	// Serialized Fields
	public static List<MeshPathConnection> PathConnections = new List<MeshPathConnection>();
	[SerializeField] private float gizmosScale = 0.2f;
	[SerializeField] private float ropeWidth = 0.1f;
	public float maxLength = 1000;
	/// <summary>
	/// Scales ropeWidth for the collision mesh only; with the default 0.1 and a ropeWidth of 0.1,
	/// collider corners sit 0.01 from the centerline while the visible ones sit 0.1 away.
	/// </summary>
	[SerializeField, Range(1, 100)] private float colliderRopeWidthMultiplier = 0.1f;
	/// <summary>
	/// Holds the slack last passed to CreatePath.
	/// </summary>
	[HideInInspector] public float currentSlack = -0.5f;

	// Fields
	[HideInInspector] public List<Vector3> points = new List<Vector3>();
	[SerializeField, EventRef] private string eventRef_createZipline = string.Empty;

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		// The connection list is static, so without this clear it would keep entries pointing at
		// objects of the previous scene.
		if (sceneEvent == SceneEvent.Cleanup)
		{
			if(PathConnections != null)
				PathConnections.Clear();
		}
	}

	// Methods
	public static MeshPathConnection GetBlockConnection(MeshPath path)
	{
		// Linear search that returns the first connection whose path is the given one, or null
		// when none matches; null entries are skipped here and in every loop below.
		if (!PathConnections.ContainsItems())
			return null;

		for (int i = 0; i < PathConnections.Count; i++)
		{
			MeshPathConnection connection = PathConnections[i];
			if (connection != null && connection.path == path)
				return connection;
		}
		return null;
	}

	public static MeshPathConnection GetConnection(MeshPathBase baseA, MeshPathBase baseB)
	{
		if (!PathConnections.ContainsItems())
			return null;

		for (int i = 0; i < PathConnections.Count; i++)
		{
			MeshPathConnection connection = PathConnections[i];
			// Matches the pair in either order, so a connection stored as B to A is found when
			// asked for A and B.
			if (connection != null && (connection.baseA == baseA || connection.baseA == baseB) && (connection.baseB == baseA || connection.baseB == baseB))
				return connection;
		}
		return null;
	}

	public static bool DoesConnectionExist(MeshPathBase baseA, MeshPathBase baseB)
	{
		// Same order-independent test as GetConnection, reduced to a bool; CreateMeshPath uses it
		// to refuse a second path between one pair.
		if (!PathConnections.ContainsItems())
			return false;

		for (int i = 0; i < PathConnections.Count; i++)
		{
			MeshPathConnection connection = PathConnections[i];
			if (connection != null && (connection.baseA == baseA || connection.baseA == baseB) && (connection.baseB == baseA || connection.baseB == baseB))
				return true;
		}
		return false;
	}

	public static void RemovePathsFromBase(MeshPathBase baseA)
	{
		if (baseA == null)
			return;

		if (!PathConnections.ContainsItems())
			return;

		for (int i = 0; i < PathConnections.Count; i++)
		{
			MeshPathConnection connection = PathConnections[i];
			// Removes every connection that touches the base at either end and destroys each path
			// object; unlike RemovePath, OnPathRemoved is not called here.
			if (connection != null && (connection.baseA == baseA || connection.baseB == baseA))
			{
				if (connection.path != null)
					GameObject.Destroy(connection.path.gameObject);

				PathConnections.RemoveAt(i);
				// Steps back because RemoveAt shifted the next entry into slot i; without this,
				// the entry right after each removed one would be skipped.
				i--;
			}
		}
	}

	public static bool RemovePath(MeshPath path)
	{
		if (!PathConnections.ContainsItems())
			return false;

		for (int i = 0; i < PathConnections.Count; i++)
		{
			MeshPathConnection connection = PathConnections[i];

			if (connection != null && connection.path == path)
			{
				// Only the first match is removed. OnPathRemoved runs before Destroy, and Unity
				// defers Destroy to the end of the frame, so the path object is still intact
				// inside that hook.
				PathConnections.RemoveAt(i);
				connection.path.OnPathRemoved();
				GameObject.Destroy(connection.path.gameObject);
				return true;
			}
		}
		return false;
	}

	public static bool CreateMeshPath(MeshPathBase baseA, MeshPathBase baseB, float slack, bool replicating)
	{
		// Returns false only for an already connected pair, and in that case nothing is spawned.
		if (DoesConnectionExist(baseA, baseB) == true)
			return false;

		// The path is placed at baseA's connect point and parented like baseA, so its local frame
		// is the one CreatePath converts both end points into.
		MeshPath path = CreateNewMeshPathGameObject(baseA.pathPrefab, baseA.connectPoint.position, baseA.transform.parent);
		if (path != null)
			path.CreatePath(baseA.connectPoint.position, baseB.connectPoint.position, slack, replicating);

		MeshPathConnection connection = new MeshPathConnection(baseA, baseB, path);
		PathConnections.Add(connection);

		// When replicating is true, this callback is skipped, as are the creation sounds in
		// CreatePath.
		if (replicating == false)
			baseA.OnPathSucessfullyCreated(baseB, connection);

		return true;
	}

	private static MeshPath CreateNewMeshPathGameObject(MeshPath pathPrefab, Vector3 position, Transform parent)
	{
		// Spawn new MeshPath
		MeshPath meshPath = GameObject.Instantiate(pathPrefab, position, Quaternion.identity, parent);
		// Zeroes rotation relative to the parent so the mesh, built in local axes, lines up with
		// the parent's axes.
		meshPath.transform.localEulerAngles = Vector3.zero;
		return meshPath;
	}

	/// <summary>
	/// Rebuilds the points and both meshes for the given world end points; it can run again on an
	/// existing path because the point list is reset first.
	/// </summary>
	public virtual void CreatePath(Vector3 worldPointA, Vector3 worldPointB, float slack, bool replicating, int minPoints = 8, int maxPoints = 20)
	{
		// Reset point list
		if (points == null)
			points = new List<Vector3>();
		else
			points.Clear();

		this.currentSlack = slack;

		// Convert world positions to local positions, so we can set the mesh
		Vector3 localPointA = transform.InverseTransformPoint(worldPointA);
		// Both ends are converted because the points and the meshes given to this object's filter
		// and collider are read in local coordinates.
		Vector3 localPointB = transform.InverseTransformPoint(worldPointB);

		// Create points for this path
		points = CreatePointsForPath(localPointA, localPointB, slack, minPoints, maxPoints);

		// Set Collider Mesh
		MeshCollider meshCollider = meshFilter.GetComponentInChildren<MeshCollider>();
		// The collider gets its own Mesh, built at ropeWidth times colliderRopeWidthMultiplier.
		if (meshCollider != null)
			meshCollider.sharedMesh = GenerateMeshFromPath(localPointA, localPointB, ropeWidth * colliderRopeWidthMultiplier);

		// Set Visual Mesh
		if (meshFilter != null)
		{
			Mesh mesh = GenerateMeshFromPath(localPointA, localPointB, ropeWidth);
			meshFilter.sharedMesh = mesh;
		}

		if (replicating == false)
		{
			// Sound plays once at each end, and only for local creation.
			FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_createZipline, worldPointA);
			FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_createZipline, worldPointB);
		}
	}

	/// <summary>
	/// The result holds amountOfPoints + 1 entries: the two ends plus amountOfPoints - 1 curve
	/// samples, counted from horizontal distance only. Example: ends 30 apart on XZ give round(15)
	/// = 15, inside 8..20, so t runs 1/15 to 14/15 and the list has 16 points. Ends 4 apart give 2,
	/// raised to 8, so the list has 9 points.
	/// </summary>
	public static List<Vector3> CreatePointsForPath(Vector3 localPointA, Vector3 localPointB, float slack, int minPoints = 8, int maxPoints = 20)
	{
		// Create point list
		List<Vector3> newPoints = new List<Vector3>();

		// Determine amount of points in path using distance
		int amountOfPoints = Mathf.Clamp(Mathf.RoundToInt(localPointA.DistanceXZ(localPointB) / 2), minPoints, maxPoints);

		// Add start point
		newPoints.Add(localPointA);

		// Calculate middle points on bezier curve
		for (float i = 1; i < amountOfPoints; i++)
		{
			// The float loop variable keeps i / amountOfPoints a float division; slack is handed
			// to the curve helper unchanged.
			newPoints.Add(Helper.GetBezierCurveValue(localPointA, localPointB, slack, i / amountOfPoints));
		}

		// Add end point
		newPoints.Add(localPointB);

		return newPoints;
	}

	public Vector3 GetDirectionFromStartPointToEndPoint()
	{
		// World-space vector from the first point to the last; with no points both lookups give
		// Vector3.zero, so the result is zero.
		return this.GetWorldPointPositionFromIndex(this.points.Count - 1) - this.GetWorldPointPositionFromIndex(0);
	}

	public Vector3 GetLocalPointPositionFromIndex(int index)
	{
		if (!this.points.ContainsItems())
			return Vector3.zero;

		// Empty or out-of-range requests give Vector3.zero, which cannot be told apart from a real
		// point at the local origin; the ref overload below reports that case with false.
		if (index < 0 || index >= this.points.Count)
			return Vector3.zero;

		return this.points[index];
	}

	public Vector3 GetWorldPointPositionFromIndex(int index)
	{
		if (!this.points.ContainsItems())
			return Vector3.zero;

		if (index < 0 || index >= this.points.Count)
			return Vector3.zero;

		// Stored points are local, so they are converted through this transform.
		return transform.TransformPoint(this.points[index]);
	}

	public bool GetLocalPointPositionFromIndex(int index, ref Vector3 pointRef)
	{
		if (!this.points.ContainsItems())
			return false;

		if (index < 0 || index >= this.points.Count)
			return false;

		// pointRef is left untouched whenever false is returned.
		pointRef = this.GetLocalPointPositionFromIndex(index);
		return true;
	}

	/// <summary>
	/// Returns -1 only when there are no points.
	/// </summary>
	public int GetClosestPointIndexFromWorldPosition(Vector3 worldPosition, bool includeEndPoints = false)
	{
		if (!this.points.ContainsItems())
			return -1;

		// Declair stuff
		int foundIndex = -1;
		float foundDistance = float.MaxValue;

		// Convert to local position
		worldPosition = transform.InverseTransformPoint(worldPosition);

		for (int i = 0; i < this.points.Count; i++)
		{
			// Compared in local space because worldPosition was converted above, so a scaled
			// transform changes the distances but not the ordering.
			float dist = Vector3.Distance(this.points[i], worldPosition);
			// Strict less-than keeps the lowest index when distances tie.
			if(foundIndex == -1 || dist < foundDistance)
			{
				foundDistance = dist;
				foundIndex = i;
			}
		}

		if(!includeEndPoints)
		{
			// End points are pushed one step inward; with 9 points, a nearest index of 8 becomes 7
			// and 0 becomes 1.
			if (foundIndex == this.points.Count - 1)
				foundIndex = this.points.Count - 2;
			if (foundIndex == 0)
				foundIndex = 1;

			// Keeps tiny paths in range: with a single point, 0 is first turned into -1 by the end
			// check above, then clamped back to 0.
			foundIndex = Mathf.Clamp(foundIndex, 0, this.points.Count - 1);
		}

		return foundIndex;
	}

	/// <summary>
	/// RemovePath calls this just before destroying the path object; empty here so subclasses can
	/// override it.
	/// </summary>
	public virtual void OnPathRemoved()
	{

	}

	/// <summary>
	/// Builds a four-sided tube along points as five strips of points.Count vertices, strip k
	/// holding one corner for every point. Strip 4 repeats strip 0 so u can run from 0 to 1 around
	/// the tube. pointA and pointB only set the sideways direction.
	/// </summary>
	private Mesh GenerateMeshFromPath(Vector3 pointA, Vector3 pointB, float ropeWidth)
	{
		// Wraps an index past the last strip back to the first; with 10 points, index 52 becomes
		// 2. The quads of the last face reach one strip further and would otherwise index past the
		// array.
		int ClampIndex(int index)
		{
			if(index >= points.Count * 5)
			{
				return index - (points.Count * 5);
			}
			return index;
		}

		// Create new mesh
		Mesh newMesh = new Mesh();

		// Generate perpendicular line
		Vector3 difference = pointB - pointA;
		difference = Vector3.Cross(difference.normalized, Vector3.up);
		// Horizontal side offset of length ropeWidth, perpendicular to the overall A-to-B
		// direction and shared by all points.
		Vector3 perpendicularLine = -difference.normalized * ropeWidth;
		// Keeps this starting value only when no segment overwrites it, which happens with a
		// single point.
		Vector3 surfaceDirection = Vector3.up;

		// Create arrays
		Vector3[] vertices = new Vector3[points.Count * 5];
		List<int> triangles = new List<int>();
		Vector2[] uvs = new Vector2[vertices.Length];
		Vector3[] normals = new Vector3[vertices.Length];


		// Get total length for the uv
		float totalLength = GetPathLength();

		// Uv with should be approximately right to a whole unit
		float blockUVWidth = 0.25f;

		for (int i = 0; i < points.Count; i++)
		{
			// Fraction 0 to 1 by point index, not by distance along the path.
			float interpolant = i / (float)(points.Count - 1f);

			// The last point has no following segment, so it keeps the previous segment's
			// surfaceDirection.
			if (i < points.Count - 1)
			{
				difference = points[i + 1] - points[i];
				difference = Vector3.Cross(difference.normalized, perpendicularLine);
				// Perpendicular to both the segment and the side offset, so it tilts with the
				// rope's slope; its length is ropeWidth.
				surfaceDirection = difference.normalized * ropeWidth;
			}

			Vector3 point = points[i];
			// The four corners go around the centerline in order, matching u values 0, 0.25, 0.5
			// and 0.75 below.
			vertices[i] = point - perpendicularLine + surfaceDirection;
			vertices[i + points.Count] = point + perpendicularLine + surfaceDirection;
			vertices[i + points.Count * 2] = point + perpendicularLine - surfaceDirection;
			vertices[i + points.Count * 3] = point - perpendicularLine - surfaceDirection;
			// Same position as strip 0 but given u = 1, so the closing face has its own texture
			// seam.
			vertices[i + points.Count * 4] = vertices[i];

			// v grows with the total path length, so the texture repeats about once per unit along
			// the rope.
			uvs[i] = new Vector2(0, totalLength * interpolant);
			uvs[i + points.Count] = new Vector2(blockUVWidth, totalLength * interpolant);
			uvs[i + points.Count * 2] = new Vector2(blockUVWidth * 2, totalLength * interpolant);
			uvs[i + points.Count * 3] = new Vector2(blockUVWidth * 3, totalLength * interpolant);
			uvs[i + points.Count * 4] = new Vector2(1, totalLength * interpolant);

			// Each normal points from the centerline toward its corner and is not normalized.
			normals[i] = surfaceDirection - perpendicularLine;
			normals[i + points.Count] = surfaceDirection + perpendicularLine;
			normals[i + points.Count * 2] = -surfaceDirection + perpendicularLine;
			normals[i + points.Count * 3] = -surfaceDirection - perpendicularLine;
			normals[i + points.Count * 4] = normals[i];
		}

		// Each face joins strip faceIndex to the next strip with two triangles per segment; face 4
		// reaches past strip 4, and ClampIndex wraps that to strip 0.
		for (int faceIndex = 0; faceIndex < 5; faceIndex++)
		{
			for (int i = 0; i < points.Count - 1; i++)
			{
				int offset = i + points.Count * faceIndex;
				triangles.Add(ClampIndex(offset));
				triangles.Add(ClampIndex(offset + 1));
				triangles.Add(ClampIndex(offset + points.Count));

				triangles.Add(ClampIndex(offset + points.Count));
				triangles.Add(ClampIndex(offset + 1));
				triangles.Add(ClampIndex(offset + points.Count + 1));
			}
		}

		// Set mesh
		newMesh.vertices = vertices;
		newMesh.triangles = triangles.ToArray();
		newMesh.normals = normals;
		newMesh.uv = uvs;

		// Bounds
		newMesh.RecalculateBounds();
		return newMesh;
	}

	/// <summary>
	/// Sum of segment lengths in local space; 0 for an empty list or a single point.
	/// </summary>
	private float GetPathLength()
	{
		if (points.ContainsItems())
		{
			float length = 0;
			for (int i = 0; i < points.Count - 1; i++)
			{
				length += Vector3.Distance(points[i], points[i + 1]);
			}
			return length;
		}
		return 0;
	}

	// Debug
	protected virtual void OnDrawGizmos()
	{
		// Draws only with drawGizmoPoints enabled; spheres mark every point except the last.
		if (drawGizmoPoints && points != null)
		{
			for (int i = 0; i < points.Count - 1; i++)
			{
				Vector3 pointA = transform.TransformPoint(points[i]);
				Vector3 pointB = transform.TransformPoint(points[i + 1]);
				Gizmos.color = Color.green;
				Gizmos.DrawSphere(pointA, 1f * gizmosScale);
				Gizmos.DrawLine(pointA, pointB);
			}
		}
	}
	[SerializeField] protected bool drawGizmoPoints = false;
	/// <summary>
	/// Holds the visual mesh, and CreatePath also looks for the collider among its children.
	/// </summary>
	[SerializeField] protected MeshFilter meshFilter;
}
