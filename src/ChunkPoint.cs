/*
 * Tracks one spawn slot at a fixed world position. It spawns at most one networked pickup through
 * its chunk spawner and can show, hide or remove it. Once corrupted, the slot refuses all further
 * spawning and visibility changes. Spawning is guarded by two flags: the spawned object itself and
 * hasStartedSpawning. RemoveObject is the only place that clears hasStartedSpawning, so it must
 * run before the slot can spawn again.
 */
using UnityEngine;

public class ChunkPoint
{
	public Vector3 worldPosition = Vector3.zero;
	public ObjectSpawner_Chunk spawner;
	public SO_ChunkSpawnRuleAsset rule;
	public SpawnableFloatingObject spawnableFloatingObject;
	public PickupItem_Networked spawnedObject;
	private bool hasStartedSpawning;
	/// <summary>
	/// Index of the pool duplicate or landmark used here, or -1 when there is none.
	/// ObjectSpawner_Chunk skips negative values when it collects indices to exclude, so -1 frees
	/// the variant for other points.
	/// </summary>
	public int poolDuplicateIndex = -1;

	public bool HasSpawnedObject => spawnedObject != null;

    public bool IsCorrupt { get; private set; }

    public bool IsAddedByForce { get; set; }

    public float RemoveDistanceFromRaft { get; set; }
    
    /// <summary>
    /// Marks the point corrupt before removing, so that later SpawnObject, ShowObject and
    /// HideObject calls on it all fail.
    /// </summary>
    public void OnDestroyed()
    {
	    this.IsCorrupt = true;
	    this.RemoveObject();
    }
    
    public void RemoveObject()
    {
		// A rule tied to a biome also takes down the closest biome zone, but only when that zone's
		// ID matches the rule's ID.
		if (this.rule != null && this.rule.BiomeZoneID != BiomeZone.BiomeZoneIdentifier.BIOME_NONE)
        {
			BiomeZone closestBiomeTo = BiomeZoneManager.GetClosestBiomeTo(this.worldPosition);
			if (closestBiomeTo != null && closestBiomeTo.zoneID == this.rule.BiomeZoneID)
            {
				BiomeZoneManager.RemoveBiomeZone(closestBiomeTo);
            }
        }
	    this.hasStartedSpawning = false;
	    if (this.spawnedObject != null)
        {
		    PickupObjectManager.RemovePickupItemNetwork(this.spawnedObject);
        }
    }
    
    public bool SpawnObject(int poolDuplicateIndex)
    {
		if (this.IsCorrupt)
		{
			return false;
		}
		if (this.HasSpawnedObject)
        {
	        return false;
        }
	    // This stays true even when SpawnItemNetwork returned null (for example on a non-host),
	    // which blocks repeated attempts until RemoveObject resets it.
	    if (this.hasStartedSpawning)
        {
	        return false;
        }
	    this.poolDuplicateIndex = poolDuplicateIndex;
	    this.hasStartedSpawning = true;
	    this.spawnedObject = this.spawner.SpawnItemNetwork(this.worldPosition, this.spawnableFloatingObject, poolDuplicateIndex);
	    return true;
    }
    
    public bool ShowObject()
    {
	    // Returns false for corrupt or empty points; otherwise it returns whatever SetActiveSafe
	    // reports.
	    return !this.IsCorrupt && this.HasSpawnedObject && this.spawnedObject.gameObject.SetActiveSafe(true);
    }
    
    public bool HideObject()
    {
	    return !this.IsCorrupt && this.HasSpawnedObject && this.spawnedObject.gameObject.SetActiveSafe(false);
    }
    
    public bool Corrupt()
    {
	    if (this.IsCorrupt)
		{
			return false;
		}
	    this.IsCorrupt = true;
	    // Releases the claimed duplicate index, so it no longer counts as used for other chunk
	    // points.
	    this.poolDuplicateIndex = -1;
	    return true;
    }
}
