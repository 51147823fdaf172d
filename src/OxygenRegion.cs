using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An air pocket under the sea surface (a flooded room with air at the top): inside its box a
/// floater rises to SurfacePointY instead of the sea, and a player can breathe above it.
/// </summary>
public class OxygenRegion : MonoBehaviour
{
	private static List<OxygenRegion> allRegions = new List<OxygenRegion>();

	[SerializeField]
	private BoxCollider area;
	[SerializeField]
	private Transform surfacePoint;

	public float SurfacePointY => surfacePoint != null ? surfacePoint.position.y : transform.position.y;

	private void OnEnable()
	{
		allRegions.Add(this);
	}

	private void OnDisable()
	{
		allRegions.Remove(this);
	}

	public bool Contains(Vector3 point)
	{
		return area != null && area.bounds.Contains(point);
	}

	public static OxygenRegion GetRegionAtPoint(Vector3 point)
	{
		foreach (OxygenRegion region in allRegions)
		{
			if (region != null && region.Contains(point))
			{
				return region;
			}
		}
		return null;
	}
}
