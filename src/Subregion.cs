using UnityEngine;

/*
 * A part of a region (a cave, a room) with its own area. The SubregionComponent_* and
 * SubRegionComponent_* scripts on the same object say what the subregion changes.
 */
public class Subregion : MonoBehaviour
{
	public AreaZone regionArea;

	[HideInInspector]
	public bool playerIsWithinSubregion;

	public T GetSubRegionComponent<T>() where T : Component
	{
		return GetComponent<T>();
	}
}
