/*
 * On the host, a timer runs RemoveDistantItems and then SpawnNewItems each time it expires, and
 * each expiry redraws the timer from spawnDelay. Spawns fill a band centred spawnDistanceFromRaft
 * ahead along the raft's drift, at sea level. The raft is fetched in Start, and fetched again in
 * SpawnNewItems when missing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns floating objects (planks, items) in a band ahead of the raft in the direction it drifts, while
/// the ObjectSpawnerManager keeps it enabled (raft moving, not anchored). Host only; the spawns reach the
/// clients through ObjectSpawner.SpawnItemNetwork. Objects left far behind the raft are removed again,
/// and no object is placed inside an ObjectSpawnerNoSpawnZone.
/// </summary>
public class ObjectSpawner_RaftDirection : ObjectSpawner
{
	public static List<ObjectSpawnerNoSpawnZone> NoSpawnZones = new List<ObjectSpawnerNoSpawnZone>();

	public float spawnDistanceFromRaft = 100f;
	[SerializeField]
	private float spawnWidth = 100f;
	[SerializeField]
	private Interval_Int spawnAmount = new Interval_Int { minValue = 1, maxValue = 3 };
	[SerializeField]
	private Interval_Float spawnDelay = new Interval_Float(2f, 4f);
	[SerializeField]
	private float removeDistanceFromRaft = 150f;

	private Raft raft;
	private float spawnTimer;

	protected override void Start()
	{
		base.Start();
		this.raft = ComponentManager<Raft>.Value;
		this.spawnTimer = this.spawnDelay.GetRandomValue();
	}

	protected override void Update()
	{
		base.Update();
		// Every peer runs base.Update, but only the host counts down here.
		if (!Raft_Network.IsHost)
		{
			return;
		}
		this.spawnTimer -= Time.deltaTime;
		if (this.spawnTimer <= 0f)
		{
			this.spawnTimer = this.spawnDelay.GetRandomValue();
			this.RemoveDistantItems();
			this.SpawnNewItems();
		}
	}

	public void SpawnNewItems()
	{
		if (!Raft_Network.IsHost || this.spawnableObjects == null || this.spawnableObjects.Count == 0)
		{
			return;
		}
		if (this.raft == null)
		{
			this.raft = ComponentManager<Raft>.Value;
			if (this.raft == null)
			{
				return;
			}
		}
		Vector3 forward = this.GetSpawnDirection();
		// This is the horizontal axis across the drift: for forward (0,0,1) the cross product
		// gives side (1,0,0).
		Vector3 side = Vector3.Cross(Vector3.up, forward);
		Vector3 center = this.raft.transform.position + forward * this.spawnDistanceFromRaft;
		int count = this.spawnAmount.GetRandomValue();
		for (int i = 0; i < count; i++)
		{
			// With spawnWidth 100 a point lands up to 50 to either side and up to 25 nearer or
			// farther, so 75 to 125 ahead at the default distance.
			Vector3 position = center + side * UnityEngine.Random.Range(-this.spawnWidth / 2f, this.spawnWidth / 2f) + forward * UnityEngine.Random.Range(-this.spawnWidth / 4f, this.spawnWidth / 4f);
			// Floating objects start at sea level.
			position.y = 0f;
			// A point inside a zone is dropped, not redrawn, so a tick can spawn fewer than count
			// objects.
			if (this.IsInsideNoSpawnZone(position))
			{
				continue;
			}
			SpawnableFloatingObject spawnable = this.GetObjectToSpawn(true);
			if (spawnable != null)
			{
				this.SpawnItemNetwork(position, spawnable, -1);
			}
		}
	}

	private Vector3 GetSpawnDirection()
	{
		Vector3 velocity = this.raft.Velocity.XZOnly();
		// A squared speed above 0.01 (a speed of 0.1) uses the actual drift; when slower, the
		// shared Raft.direction decides.
		if (velocity.sqrMagnitude > 0.01f)
		{
			return velocity.normalized;
		}
		return Raft.direction.XZOnly().normalized;
	}

	private bool IsInsideNoSpawnZone(Vector3 position)
	{
		if (NoSpawnZones == null)
		{
			return false;
		}
		foreach (ObjectSpawnerNoSpawnZone zone in NoSpawnZones)
		{
			if (zone != null && position.DistanceXZ(zone.transform.position) < zone.radius)
			{
				return true;
			}
		}
		return false;
	}

	private void RemoveDistantItems()
	{
		Vector3 raftPosition = this.raft.transform.position;
		// Walks from the end so that removing entry i leaves the indexes still to visit unchanged.
		for (int i = this.spawnedObjects.Count - 1; i >= 0; i--)
		{
			PickupItem_Networked item = this.spawnedObjects[i];
			if (item == null)
			{
				this.spawnedObjects.RemoveAt(i);
			}
			else if (item.transform.parent == this.objectSpawnerManager.floatingObjectParent && item.transform.position.DistanceXZ(raftPosition) > this.removeDistanceFromRaft)
			{
				// Only items still under floatingObjectParent and beyond removeDistanceFromRaft on
				// the XZ plane get here; default spawns lie within about 135 of the raft's
				// spawn-time position, under the 150 limit.
				this.RemoveItem(item, true);
			}
		}
	}
}
