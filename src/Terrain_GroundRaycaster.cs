/*
 * Finds the kind of ground under the player: DoRay casts down from this object onto the ground
 * layers and takes the terrain type whose tag the hit object has. Reset clears it (in the air or
 * in water).
 */
using UnityEngine;

public class Terrain_GroundRaycaster : MonoBehaviour
{
	public SO_TerrainType[] terrainTypes = new SO_TerrainType[0];
	public float rayDistance = 2f;

	public SO_TerrainType CurrentTerrainType { get; private set; }

	public void DoRay()
	{
		CurrentTerrainType = null;
		if (!Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit hit, rayDistance, LayerMasks.MASK_GroundMask))
		{
			return;
		}
		foreach (SO_TerrainType terrainType in terrainTypes)
		{
			if (terrainType != null && hit.collider.CompareTag(terrainType.terrainTag))
			{
				CurrentTerrainType = terrainType;
				return;
			}
		}
	}

	public void Reset()
	{
		CurrentTerrainType = null;
	}

	public bool IsCurrentTerrainIDUsingCustomFriction()
	{
		return CurrentTerrainType != null && CurrentTerrainType.useCustomFriction;
	}
}
