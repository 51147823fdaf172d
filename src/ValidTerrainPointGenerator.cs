using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds points on open terrain inside a box around this object (a landmark's treasure area): rays are cast
/// down from random points at the top of the box, and a hit counts when it is terrain (not an obstruction on
/// top of it), above the sea, not too steep and not too close to an earlier point. The points are returned in
/// the local space of the landmark, which is where treasure points are placed.
/// </summary>
public class ValidTerrainPointGenerator : MonoBehaviour
{
	[SerializeField]
	private Vector3 areaSize = new Vector3(100f, 50f, 100f);
	[SerializeField]
	private float minHeightAboveSea = 0.5f;
	[SerializeField]
	private float maxSlopeAngle = 30f;
	[SerializeField]
	private float minDistanceBetweenPoints = 5f;
	[SerializeField]
	private int maxAttemptsPerPoint = 10;

	public List<Vector3> GetValidPoints(int count)
	{
		List<Vector3> worldPoints = new List<Vector3>();
		Landmark landmark = base.GetComponentInParent<Landmark>();
		Transform space = (landmark != null) ? landmark.transform : base.transform;
		int terrainLayer = LayerMask.NameToLayer("Terrain");
		int attempts = count * this.maxAttemptsPerPoint;
		while (worldPoints.Count < count && attempts > 0)
		{
			attempts--;
			Vector3 origin = base.transform.position + new Vector3(UnityEngine.Random.Range(-this.areaSize.x, this.areaSize.x) / 2f, this.areaSize.y / 2f, UnityEngine.Random.Range(-this.areaSize.z, this.areaSize.z) / 2f);
			RaycastHit hit;
			if (!Physics.Raycast(origin, Vector3.down, out hit, this.areaSize.y, LayerMasks.MASK_Obstruction))
			{
				continue;
			}
			if (hit.collider == null || hit.collider.gameObject.layer != terrainLayer)
			{
				continue;
			}
			if (hit.point.y < this.minHeightAboveSea || Vector3.Angle(hit.normal, Vector3.up) > this.maxSlopeAngle)
			{
				continue;
			}
			if (worldPoints.Exists((Vector3 p) => Vector3.Distance(p, hit.point) < this.minDistanceBetweenPoints))
			{
				continue;
			}
			worldPoints.Add(hit.point);
		}
		List<Vector3> localPoints = new List<Vector3>(worldPoints.Count);
		foreach (Vector3 point in worldPoints)
		{
			localPoints.Add(space.InverseTransformPoint(point));
		}
		return localPoints;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(base.transform.position, this.areaSize);
	}
}
