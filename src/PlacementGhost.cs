/*
 * Holds the transform and prefab of the preview object used while placing.
 */
using UnityEngine;

public class PlacementGhost
{
	public Transform transform;

	public GameObject prefabObject;
}
