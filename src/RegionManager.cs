using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Keeps track of the regions (landmark areas) that are enabled and of the subregions the local
 * player's camera is in. Every updateInterval seconds it recomputes CurrentSubregions and raises
 * OnRegionUpdate when the set changed, while the player is inside any subregion (so distance based
 * blending follows the player), or when ForceUpdate is called.
 */
public class RegionManager : MonoBehaviour
{
	public static Action OnRegionUpdate;
	public static List<Subregion> CurrentSubregions = new List<Subregion>();

	private static List<Region> allRegions = new List<Region>();

	[SerializeField]
	private float updateInterval = 0.2f;

	private float updateTimer;

	private void Update()
	{
		updateTimer += Time.deltaTime;
		if (updateTimer >= updateInterval)
		{
			updateTimer = 0f;
			UpdateRegions(false);
		}
	}

	private void OnDestroy()
	{
		CurrentSubregions.Clear();
	}

	public static void AddRegion(Region region)
	{
		if (!allRegions.Contains(region))
		{
			allRegions.Add(region);
		}
	}

	public static void RemoveRegion(Region region)
	{
		allRegions.Remove(region);
	}

	public static List<Region> GetRegionsFromPosition(Vector3 position)
	{
		List<Region> regions = new List<Region>();
		foreach (Region region in allRegions)
		{
			if (region != null && region.IsPointWithinRegion(position))
			{
				regions.Add(region);
			}
		}
		return regions;
	}

	public static void ForceUpdate()
	{
		UpdateRegions(true);
	}

	private static void UpdateRegions(bool forced)
	{
		List<Subregion> newSubregions = new List<Subregion>();
		Transform playerTransform = Network_Player.LocalPlayerCameraTransform;
		if (playerTransform != null)
		{
			Vector3 position = playerTransform.position;
			foreach (Region region in GetRegionsFromPosition(position))
			{
				if (region.subregions == null)
				{
					continue;
				}
				foreach (Subregion subregion in region.subregions)
				{
					if (subregion != null && subregion.regionArea.GetNormalizedDistanceToPoint(position) > 0f)
					{
						newSubregions.Add(subregion);
					}
				}
			}
		}

		bool changed = newSubregions.Count != CurrentSubregions.Count;
		foreach (Subregion subregion in CurrentSubregions)
		{
			if (!newSubregions.Contains(subregion))
			{
				changed = true;
				if (subregion != null)
				{
					subregion.playerIsWithinSubregion = false;
				}
			}
		}
		foreach (Subregion subregion in newSubregions)
		{
			subregion.playerIsWithinSubregion = true;
		}
		CurrentSubregions = newSubregions;

		if (changed || forced || CurrentSubregions.Count > 0)
		{
			OnRegionUpdate?.Invoke();
		}
	}
}
