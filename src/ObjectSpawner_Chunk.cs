/*
 * Chunk-based spawner. On top of ObjectSpawner it adds a chunk point type, a biome ID and a
 * priority set in the inspector. It can also pick a landmark variant that no given chunk point is
 * currently using.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectSpawner_Chunk : ObjectSpawner
{
	public ChunkPointType ChunkPointType
	{
		get
		{
			return this.chunkPointType;
		}
	}

	public BiomeZone.BiomeZoneIdentifier BiomeZoneID
	{
		get
		{
			return this.biomeZoneID;
		}
	}

	public int Priority
	{
		get
		{
			return this.priority;
		}
		private set
		{
			this.priority = value;
		}
	}
	
	// Returns -1 if couldnt find any valid pool duplicate index
	public int GetRandomUnusedPoolDuplicateIndexFromSpawnable(SpawnableFloatingObject spawnableObject, List<ChunkPoint> excludeChunkPoints)
	{
		if (spawnableObject == null)
		{
			return -1;
		}
		// Only asset-bundle and addressable spawnables are handled. Pool and prefab spawnables,
		// and the case where every variant is taken, fall through to -1.
		if (spawnableObject.typeToSpawn == ObjectSpawnType.AssetBundleScene && !string.IsNullOrEmpty(spawnableObject.assetBundleKey))
		{
			List<AsyncedLandmark> landmarksFromAssetBundleKey = this.assetBundleHooker.GetLandmarksFromAssetBundleKey(spawnableObject.assetBundleKey);
			if (landmarksFromAssetBundleKey == null)
			{
				return -1;
			}
			List<int> excludedLandmarkIndices = new List<int>();
			foreach (ChunkPoint chunkPoint in excludeChunkPoints)
			{
				if (chunkPoint != null)
				{
					if (chunkPoint.poolDuplicateIndex >= 0)
					{
						excludedLandmarkIndices.Add(chunkPoint.poolDuplicateIndex);
					}
				}
			}
			List<int> validLandmarkIndices = new List<int>();
			for (int i = 0; i < landmarksFromAssetBundleKey.Count; i++)
			{
				AsyncedLandmark landmark = landmarksFromAssetBundleKey[i];
				if (landmark != null)
				{
					if (landmark.landmark != null)
					{
						if (!excludedLandmarkIndices.Contains((int)landmark.landmark.uniqueLandmarkIndex))
						{
							validLandmarkIndices.Add((int)landmark.landmark.uniqueLandmarkIndex);
						}
					}
				}
			}
			if (validLandmarkIndices.ContainsItems())
			{
				return validLandmarkIndices[UnityEngine.Random.Range(0, validLandmarkIndices.Count)];
			}
		}
		else if (spawnableObject.typeToSpawn == ObjectSpawnType.Addressable)
		{
			List<int> excludedLandmarkIndices = new List<int>();
			foreach (ChunkPoint chunkPoint in excludeChunkPoints)
			{
				if (chunkPoint != null)
				{
					if (chunkPoint.poolDuplicateIndex >= 0)
					{
						excludedLandmarkIndices.Add(chunkPoint.poolDuplicateIndex);
					}
				}
			}
			List<int> validLandmarkIndices = new List<int>();
			// Addressable landmarks come from the scene loader rather than the asset-bundle
			// hooker, and are identified by their index field.
			List<SceneLoader.LandmarkData> landmarksFromAssetBundleKey = sceneLoader.GetLandmarksFromAssetBundleKey(spawnableObject.assetBundleKey);
			if (landmarksFromAssetBundleKey.ContainsItems())
			{
				foreach (SceneLoader.LandmarkData landmark in landmarksFromAssetBundleKey)
				{
					if (!excludedLandmarkIndices.Contains((int)landmark.index))
					{
						validLandmarkIndices.Add((int)landmark.index);
					}
				}
			}
			if (validLandmarkIndices.ContainsItems())
			{
				return validLandmarkIndices[UnityEngine.Random.Range(0, validLandmarkIndices.Count)];
			}
		}
		return -1;
	}

	[SerializeField]
	private ChunkPointType chunkPointType;

	[SerializeField]
	private BiomeZone.BiomeZoneIdentifier biomeZoneID;

	[SerializeField]
	private int priority = 1;
}
