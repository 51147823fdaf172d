using System;
using UnityEngine;

/// <summary>
/// A world event's start condition: a spawn point under water at a distance from the raft whose line to the
/// raft crosses no chunk point (island or landmark) must be found. The point found is kept in
/// latestValidSpawnPoint, where the sea creature events spawn their entity.
/// </summary>
[Serializable]
public class Restriction_LineCollideWithChunkpoint
{
	public static Vector3 latestValidSpawnPoint;

	public float radiusFromRaft = 150f;
	public int maxCheckIterations = 10;

	public bool IsValid()
	{
		Network_Host_Entities hostEntities = ComponentManager<Network_Host_Entities>.Value;
		if (hostEntities == null)
		{
			return false;
		}
		Vector3 spawnPoint = Vector3.zero;
		if (!hostEntities.GetSpawnPositionDontCollideWithChunkPoint(ref spawnPoint, this.radiusFromRaft, this.maxCheckIterations))
		{
			return false;
		}
		latestValidSpawnPoint = spawnPoint;
		return true;
	}
}
