using System;
using UnityEngine;

/// <summary>
/// How points of one ChunkPointType are placed in the world chunks (loaded from Resources/ChunkSpawnerRules):
/// how many per chunk and how likely, how much room they need, how far they are seen, where a forced
/// point goes relative to the raft, the biome zone they bring, and how far they must keep from other point types.
/// </summary>
public class SO_ChunkSpawnRuleAsset : ScriptableObject
{
	[Serializable]
	public class SpawnRule
	{
		public ChunkPointType otherPointType;
		public float minDistance;
	}

	[SerializeField]
	private ChunkPointType chunkPointType;
	[SerializeField]
	private BiomeZone.BiomeZoneIdentifier biomeZoneID;
	[SerializeField]
	private float biomeZoneRadius = 500f;
	[SerializeField]
	private float collisionOverlapRadius = 100f;
	[SerializeField]
	private float viewDistance = 400f;
	[SerializeField]
	private Interval_Float spawnAngle = new Interval_Float(-45f, 45f);
	[SerializeField]
	private Interval_Float spawnDistanceFromRaft = new Interval_Float(1000f, 1500f);
	[SerializeField]
	private Interval_Int spawnsPerChunk = new Interval_Int { minValue = 1, maxValue = 1 };
	[SerializeField]
	[Range(0f, 100f)]
	private float spawnChance = 100f;
	[SerializeField]
	private SpawnRule[] spawnRules = new SpawnRule[0];

	public bool isFrequencyPoint;

	public ChunkPointType ChunkPointType => this.chunkPointType;

	public BiomeZone.BiomeZoneIdentifier BiomeZoneID => this.biomeZoneID;

	public float BiomeZoneRadius => this.biomeZoneRadius;

	public float CollisionOverlapRadius => this.collisionOverlapRadius;

	public float ViewDistance => this.viewDistance;

	public Interval_Float SpawnAngle => this.spawnAngle;

	public Interval_Float SpawnDistanceFromRaft => this.spawnDistanceFromRaft;

	public Interval_Int SpawnsPerChunk => this.spawnsPerChunk;

	public bool TestSpawnChance()
	{
		return UnityEngine.Random.Range(0f, 100f) < this.spawnChance;
	}

	// False when the other point is of a type this rule keeps a distance from, and is closer than that.
	public bool DoesPointPassSpawnRules(ChunkPoint candidate, ChunkPoint other)
	{
		if (candidate == null || other == null || other.rule == null || this.spawnRules == null)
		{
			return true;
		}
		float distance = candidate.worldPosition.DistanceXZ(other.worldPosition);
		for (int i = 0; i < this.spawnRules.Length; i++)
		{
			SpawnRule spawnRule = this.spawnRules[i];
			if (spawnRule != null && spawnRule.otherPointType == other.rule.ChunkPointType && distance < spawnRule.minDistance)
			{
				return false;
			}
		}
		return true;
	}
}
