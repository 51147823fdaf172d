using UnityEngine;

/*
 * The area of a landmark, holding the subregions inside it. Enabled regions are known to the
 * RegionManager.
 */
public class Region : MonoBehaviour
{
	public AreaZone regionArea;
	public Subregion[] subregions;

	private void OnEnable()
	{
		RegionManager.AddRegion(this);
	}

	private void OnDisable()
	{
		RegionManager.RemoveRegion(this);
	}

	public bool IsPointWithinRegion(Vector3 point)
	{
		return regionArea.GetNormalizedDistanceToPoint(point) > 0f;
	}
}
