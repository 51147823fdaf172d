/*
 * Owns an ordered list of waypoints and registers its transform as an object of interest under its
 * ID. It answers nearest-waypoint queries by sorting a working list by squared distance to a
 * point. Registration happens in Awake and is undone in OnDestroy, but only if this handler added
 * the entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointHandler : MonoBehaviour
{
	/// <summary>
	/// When false, Awake neither copies the list nor registers, so sorting falls back to the
	/// waypoints list itself and reorders it in place.
	/// </summary>
	public bool autoHandleRegistrationInAwake = true;

	public List<Waypoint> waypoints = new List<Waypoint>();

	public ObjectOfInterestType InterestID;

	/// <summary>
	/// Working copy made in Awake so that sorting does not reorder waypoints. It is replaced by
	/// waypoints itself when null or empty.
	/// </summary>
	private List<Waypoint> calculationWayPoints;

	/// <summary>
	/// Set only when this handler added the registration, so OnDestroy never removes another
	/// handler's entry.
	/// </summary>
	private bool registeredInterest;

	public void SetWaypointsHandler()
	{
		foreach (Waypoint waypoint in waypoints)
		{
			waypoint.waypointHandler = this;
		}
	}

	private void Awake()
	{
		if (autoHandleRegistrationInAwake)
		{
			calculationWayPoints = new List<Waypoint>(waypoints);
			// Skips ID 0, the enum's default, and IDs that are already taken, so the first handler
			// registered keeps the ID.
			if (InterestID != 0 && ObjectManager.GetObjectOfInterest(InterestID) == null)
			{
				ObjectManager.AddObjectOfInterest(InterestID, base.transform);
				registeredInterest = true;
			}
		}
	}

	private void OnDestroy()
	{
		if (autoHandleRegistrationInAwake && registeredInterest)
		{
			ObjectManager.RemoveObjectOfInterest(InterestID);
		}
	}

	/// <summary>
	/// Requires at least one waypoint; with none, indexing [0] throws ArgumentOutOfRangeException.
	/// </summary>
	public Waypoint GetClosestWaypoint(Vector3 worldPoint)
	{
		SortWaypointsByDistanceToPoint(worldPoint);
		return calculationWayPoints[0];
	}

	/// <summary>
	/// Returns the nearest non-null waypoint with a clear line of sight past obstruction layers. If
	/// none is visible, or vision is not required, it returns the nearest waypoint overall.
	/// </summary>
	public Waypoint GetClosestWaypoint(Vector3 worldPoint, bool requiresVision)
	{
		SortWaypointsByDistanceToPoint(worldPoint);
		if (requiresVision)
		{
			for (int i = 0; i < calculationWayPoints.Count; i++)
			{
				if (!(calculationWayPoints[i] == null) && Helper.HasClearVision(worldPoint, calculationWayPoints[i].transform.position, LayerMasks.MASK_Obstruction, QueryTriggerInteraction.Ignore))
				{
					return calculationWayPoints[i];
				}
			}
		}
		return calculationWayPoints[0];
	}

	/// <summary>
	/// Returns the nearest waypoint whose ID matches, or null when none matches.
	/// </summary>
	public Waypoint GetClosestWaypoint(Vector3 worldPoint, Waypoint.WayPointID IDType)
	{
		SortWaypointsByDistanceToPoint(worldPoint);
		for (int i = 0; i < calculationWayPoints.Count; i++)
		{
			if (calculationWayPoints[i] != null && calculationWayPoints[i].waypointID == IDType)
			{
				return calculationWayPoints[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Links the list into a ring and sets this handler as the owner of each waypoint. For example,
	/// [A, B, C] gives A.next = B, B.next = C and C.next = A, with A.previous = C. The list must
	/// not be empty.
	/// </summary>
	private void ConnectListOfWaypoints(List<Waypoint> waypoints)
	{
		for (int i = 0; i < waypoints.Count - 1; i++)
		{
			Waypoint waypoint = waypoints[i];
			Waypoint waypoint2 = waypoints[i + 1];
			waypoint.waypointHandler = this;
			waypoint2.waypointHandler = this;
			if (i - 1 > 0)
			{
				waypoint.previous = waypoints[i - 1];
			}
			waypoint.next = waypoint2;
			waypoint2.previous = waypoint;
		}
		waypoints[0].previous = waypoints[waypoints.Count - 1];
		waypoints[waypoints.Count - 1].next = waypoints[0];
		waypoints[0].waypointHandler = this;
		waypoints[waypoints.Count - 1].waypointHandler = this;
	}

	private void SortWaypointsByDistanceToPoint(Vector3 worldPoint)
	{
		if (calculationWayPoints == null || calculationWayPoints.Count == 0)
		{
			calculationWayPoints = waypoints;
		}
		// Squared distances give the same order as real distances without square roots; for
		// example, points 2 and 3 units away compare as 4 and 9.
		calculationWayPoints.Sort((Waypoint a, Waypoint b) => (worldPoint - a.transform.position).sqrMagnitude.CompareTo((worldPoint - b.transform.position).sqrMagnitude));
	}

	/// <summary>
	/// In the editor, green lines show next links, red lines show previous links and magenta lines
	/// show gateways.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		foreach (Waypoint waypoint in waypoints)
		{
			Gizmos.DrawCube(waypoint.transform.position, new Vector3(0.5f, 0.5f, 0.5f));
			if (waypoint.next != null)
			{
				Gizmos.color = Color.green;
				Gizmos.DrawLine(waypoint.transform.position, waypoint.next.transform.position);
			}
			if (waypoint.previous != null)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawLine(waypoint.transform.position, waypoint.previous.transform.position);
			}
			if (waypoint.gateway != null)
			{
				Gizmos.color = Color.magenta;
				Gizmos.DrawLine(waypoint.transform.position, waypoint.gateway.transform.position);
			}
		}
	}
}
