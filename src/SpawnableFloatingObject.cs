/*
 * Describes one entry a spawner can produce: where it comes from (prefab, pool or landmark key),
 * its rotation range, its weight and its network flags.
 */
using UnityEngine;

[System.Serializable]
public class SpawnableFloatingObject
{
	private bool IsPrefab() => this.typeToSpawn == ObjectSpawnType.Prefab;
	private bool IsPool() => this.typeToSpawn == ObjectSpawnType.Pool;
	private bool UseAssetBundleKey() => this.typeToSpawn == ObjectSpawnType.AssetBundleScene || this.typeToSpawn == ObjectSpawnType.Addressable;

	/// <summary>
	/// Looked up by spawners and sent in network messages to identify the entry, so it should be
	/// unique within a spawner's list.
	/// </summary>
	public uint uniqueIndex;
	public ObjectSpawnType typeToSpawn = ObjectSpawnType.Prefab;
	public bool hasNetworkBehaviour;
	/// <summary>
	/// When set, the spawned object receives an OnSpawn SendMessage after placement.
	/// </summary>
	public bool recieveOnSpawnMessage;
	public string assetBundleKey;
	public string poolName = "DefaultPool";
	public GameObject prefab;
	public Vector3 minRotation = new Vector3(-10f, 0f, -10f);
	public Vector3 maxRotation = new Vector3(10f, 360f, 10f);
	/// <summary>
	/// Read as a percentage when it is a spawner's only entry, and as a relative weight when there
	/// are several.
	/// </summary>
	public float spawnChance = 100f;
	/// <summary>
	/// Filled in by ObjectSpawner.OnValidate from the pool's duplicate count. Non-pool entries get
	/// -1.
	/// </summary>
	public int poolDuplicateCount;
}
