/*
 * Marks a circular area where raft-direction spawners should not place objects. While enabled, the
 * zone sits in ObjectSpawner_RaftDirection's static list.
 */
using UnityEngine;

public class ObjectSpawnerNoSpawnZone : MonoBehaviour
{
	public float radius = 10f;

	private void OnEnable()
	{
		if (ObjectSpawner_RaftDirection.NoSpawnZones != null)
		{
			// AddUniqueOnly keeps the zone from being listed twice when it is enabled again.
			ObjectSpawner_RaftDirection.NoSpawnZones.AddUniqueOnly(this);
		}
	}

	private void OnDisable()
	{
		if (ObjectSpawner_RaftDirection.NoSpawnZones != null)
		{
			ObjectSpawner_RaftDirection.NoSpawnZones.Remove(this);
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(base.transform.position, this.radius);
	}
}
