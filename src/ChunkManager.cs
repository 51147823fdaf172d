/*
 * Keeps a grid of fixed-size chunks centred on the origin and a set of chunk points grouped by
 * point type, where each point can host a floating object picked from a chunk spawner. On the
 * host, Update checks every point at a fixed rate. Based on how close players are, it spawns,
 * shows, hides, corrupts or removes points and updates two static raft-distance values. Any change
 * raises a dirty flag, which sends the whole point list to the other peers. A world shift moves
 * the points and regenerates one edge row or column of chunks. Clients rebuild their points from
 * host messages in Deserialize.
 */
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChunkManager : MonoBehaviour_ID_Network, SceneEventInterface
{
	/// <summary>
	/// Update sets this to true when the raft is within 1.25 times the overlap radius of a live
	/// point. It is reset on each check and on GameSceneStarted.
	/// </summary>
	public static bool RaftIsInsideChunkPoint;

	/// <summary>
	/// Horizontal distance from the raft to the nearest non-corrupt point that has a rule. A value
	/// of -1 means the last check found no such point.
	/// </summary>
	public static float RaftDistanceToClosestChunkPoint;

	public bool drawGizmos = true;

	[SerializeField]
	private Vector2Int numberOfChunks = new Vector2Int(3, 3);

	/// <summary>
	/// Spawners used to generate chunk data, kept in descending Priority order by
	/// SortSpawnersByPriority.
	/// </summary>
	public List<ObjectSpawner_Chunk> currentSpawners = new List<ObjectSpawner_Chunk>();

	/// <summary>
	/// Start fills this with every ObjectSpawner_Chunk. All GetSpawner lookups search this list,
	/// not currentSpawners.
	/// </summary>
	public List<ObjectSpawner_Chunk> allChunkSpawners = new List<ObjectSpawner_Chunk>();

	[SerializeField]
	private float chunkCheckUpdateRate = 1f;

	[SerializeField]
	private float addbigIslandTimer = 30f;

	/// <summary>
	/// Each list is created on the first add for its type. ClearChunkPoints removes keys whose list
	/// becomes empty.
	/// </summary>
	private Dictionary<ChunkPointType, List<ChunkPoint>> chunkPoints = new Dictionary<ChunkPointType, List<ChunkPoint>>();

	private Transform _raftTransform;

	/// <summary>
	/// Starts true so the first host check sends a refresh. Update clears it after sending.
	/// </summary>
	private bool isDirty = true;

	[SerializeField]
	private Interval_Int emptyAtStartXInterval;

	[SerializeField]
	private Interval_Int emptyAtStartYInterval;

	private SO_ChunkSpawnRuleAsset[] allChunkPointRules;

	public TimerEventer checkExtraSpawners;

	private float chunkCheckUpdateProgress;

	private Raft_Network network;

	/// <summary>
	/// Indexed [x, y], where x runs along world X and y along world Z.
	/// </summary>
	private Chunk[,] chunks;

	/// <summary>
	/// View distance used for points that have no rule.
	/// </summary>
	private const int ViewDistance = 400;

	public static uint ChunkSize = 1000u;

	public Transform RaftTransform
	{
		get
		{
			// Read from the GameManager once and cached after that.
			if (_raftTransform == null)
			{
				_raftTransform = SingletonGeneric<GameManager>.Singleton.raftTransform;
			}
			return _raftTransform;
		}
	}

	/// <summary>
	/// The Rect's y value comes from the Z coordinate of BottomLeftCorner.
	/// </summary>
	public Rect TotalBounds => new Rect(BottomLeftCorner.x, BottomLeftCorner.y, TotalChunkWidth, TotalChunkHeight);

	public int TotalChunkWidth => (int)ChunkSize * numberOfChunks.x;

	public int TotalChunkHeight => (int)ChunkSize * numberOfChunks.y;

	/// <summary>
	/// With the default 3 by 3 grid of 1000-unit chunks, this is (-1000, 0, -1000), which is half a
	/// chunk in from the grid edge at -1500.
	/// </summary>
	public Vector3 BottomLeftCorner => Vector3.zero + new Vector3((float)ChunkSize / 2f, 0f, (float)ChunkSize / 2f) - new Vector3(TotalChunkWidth / 2f, 0f, TotalChunkHeight / 2f);

	public float HalfChunkSize => (float)ChunkSize / 2f;

	private void Awake()
	{
		ComponentManager<ChunkManager>.Value = this;
		// GetRuleFromPointType returns the first rule it finds for a type, so later duplicate
		// rules for the same type are never used.
		allChunkPointRules = Resources.LoadAll<SO_ChunkSpawnRuleAsset>("ChunkSpawnerRules");
		// The chunk array takes its size from numberOfChunks, which must already hold its final
		// value here.
		InitializeChunks();
		SortSpawnersByPriority();
		// OnDestroy removes this handler.
		WorldShiftManager.OnWorldShift += OnWorldShift;
	}

	private void Start()
	{
		NetworkIDManager.AddNetworkID(this);
		network = ComponentManager<Raft_Network>.Value;
		ObjectSpawnerManager objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
		if ((bool)objectSpawnerManager)
		{
			for (int i = 0; i < objectSpawnerManager.spawners.Count; i++)
			{
				ObjectSpawner objectSpawner = objectSpawnerManager.spawners[i];
				if (objectSpawner != null && objectSpawner is ObjectSpawner_Chunk)
				{
					allChunkSpawners.Add(objectSpawner as ObjectSpawner_Chunk);
				}
			}
		}
	}

	/// <summary>
	/// Only the host spawns and checks points. Clients get their state through Deserialize.
	/// </summary>
	private void Update()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		// This runs before the raft null check. Once played time reaches the threshold, each timer
		// tick tries to add the Landmark_Big spawner, but AddSpawnerToCurrentSpawners adds it only
		// once.
		if (checkExtraSpawners.DoUpdate(Time.deltaTime) && GameManager.TimePlayed >= addbigIslandTimer * 60f)
		{
			AddSpawnerToCurrentSpawners(ChunkPointType.Landmark_Big);
		}
		if (RaftTransform == null)
		{
			return;
		}
		// With a rate of 1, points are checked once per second. Resetting to zero throws away any
		// overshoot.
		chunkCheckUpdateProgress += Time.deltaTime;
		if (chunkCheckUpdateProgress < chunkCheckUpdateRate)
		{
			return;
		}
		chunkCheckUpdateProgress = 0f;
		RaftDistanceToClosestChunkPoint = -1f;
		RaftIsInsideChunkPoint = false;
		foreach (List<ChunkPoint> value in chunkPoints.Values)
		{
			for (int i = 0; i < value.Count; i++)
			{
				ChunkPoint chunkPoint = value[i];
				// A null entry is removed in place, and stepping i back keeps the next element
				// from being skipped.
				if (chunkPoint == null)
				{
					value.RemoveAt(i);
					i--;
					continue;
				}
				float num = RaftTransform.position.DistanceXZ(chunkPoint.worldPosition);
				float viewDistance = ((chunkPoint.rule != null) ? chunkPoint.rule.ViewDistance : 400f);
				// Whether a point is visible depends on any player within its view distance, not
				// on the raft.
				Network_Player network_Player = Helper.ClosestPlayerToPoint(chunkPoint.worldPosition, viewDistance, checkHeight: true);
				if (network_Player != null)
				{
					if (!chunkPoint.IsCorrupt)
					{
						// The first time a point is seen, it picks a spawner for the biome at its
						// position, an object, and a pool duplicate index not yet used by other
						// points of the same type.
						if (!chunkPoint.HasSpawnedObject)
						{
							BiomeZone biomeAtPoint = BiomeZoneManager.GetBiomeAtPoint(chunkPoint.worldPosition);
							ObjectSpawner_Chunk spawner = GetSpawner(chunkPoint.rule.ChunkPointType, biomeAtPoint);
							SpawnableFloatingObject objectToSpawn = (spawner != null) ? spawner.GetObjectToSpawn(randomizeIfSpawnCountOne: false) : null;
							if (spawner != null && objectToSpawn != null)
							{
								List<ChunkPoint> chunkPointsFromPointType = GetChunkPointsFromPointType(chunkPoint.rule.ChunkPointType);
								chunkPoint.spawner = spawner;
								chunkPoint.spawnableFloatingObject = objectToSpawn;
								chunkPoint.poolDuplicateIndex = chunkPoint.spawner.GetRandomUnusedPoolDuplicateIndexFromSpawnable(chunkPoint.spawnableFloatingObject, chunkPointsFromPointType);
								isDirty = true;
							}
							// A negative index means no pool object could be assigned, so the
							// point is corrupted and skipped on later checks.
							if (chunkPoint.poolDuplicateIndex >= 0)
							{
								if (chunkPoint.SpawnObject(chunkPoint.poolDuplicateIndex))
								{
									isDirty = true;
								}
							}
							else if (chunkPoint.Corrupt())
							{
								isDirty = true;
							}
						}
						// IsCorrupt is checked again because the block above may have just
						// corrupted the point.
						if (!chunkPoint.IsCorrupt && chunkPoint.ShowObject())
						{
							isDirty = true;
						}
					}
				}
				else if (chunkPoint.HideObject())
				{
					isDirty = true;
				}
				if (chunkPoint != null && !chunkPoint.IsCorrupt && chunkPoint.rule != null)
				{
					// Only non-corrupt points that have a rule count toward the nearest distance.
					if (RaftDistanceToClosestChunkPoint < 0f || num < RaftDistanceToClosestChunkPoint)
					{
						RaftDistanceToClosestChunkPoint = num;
					}
					// For example, an overlap radius of 100 counts the raft as inside at any
					// distance below 125.
					if (num < chunkPoint.rule.CollisionOverlapRadius * 1.25f)
					{
						RaftIsInsideChunkPoint = true;
					}
				}
				// Only points with a positive removal distance are removed here. For example, a
				// forced point created 300 units away is removed once the raft is 550 away and no
				// player can see it.
				if (chunkPoint.RemoveDistanceFromRaft > 0f && num >= chunkPoint.RemoveDistanceFromRaft && network_Player == null && !chunkPoint.IsCorrupt)
				{
					chunkPoint.OnDestroyed();
					value.RemoveAt(i);
					i--;
					isDirty = true;
				}
			}
		}
		// At most one refresh message is sent per check, however many points changed.
		if (isDirty)
		{
			isDirty = false;
			SendMessageRefreshPoints();
		}
	}

	private void OnValidate()
	{
		if (numberOfChunks.x <= 0)
		{
			numberOfChunks.x = 1;
		}
		if (numberOfChunks.y <= 0)
		{
			numberOfChunks.y = 1;
		}
		// Clamping keeps both interval ends within the chunk indices 0 to n-1.
		emptyAtStartXInterval.minValue = Mathf.Clamp(emptyAtStartXInterval.minValue, 0, numberOfChunks.x - 1);
		emptyAtStartXInterval.maxValue = Mathf.Clamp(emptyAtStartXInterval.maxValue, 0, numberOfChunks.x - 1);
		emptyAtStartYInterval.minValue = Mathf.Clamp(emptyAtStartYInterval.minValue, 0, numberOfChunks.y - 1);
		emptyAtStartYInterval.maxValue = Mathf.Clamp(emptyAtStartYInterval.maxValue, 0, numberOfChunks.y - 1);
	}

	private void OnDrawGizmos()
	{
		_ = drawGizmos;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		NetworkIDManager.RemoveNetworkID(this);
		WorldShiftManager.OnWorldShift -= OnWorldShift;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.GameSceneStarted)
		{
			RaftIsInsideChunkPoint = false;
			RaftDistanceToClosestChunkPoint = -1f;
		}
	}

	private void OnWorldShift(Vector3 shift)
	{
		// The shift is applied 0.1 seconds later through a coroutine.
		CoroutineManager.Singleton.AddCoroutine(DelayedShift(shift, 0.1f));
	}

	private IEnumerator DelayedShift(Vector3 shift, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Points are moved by the negated shift.
		shift *= -1f;
		foreach (List<ChunkPoint> value in chunkPoints.Values)
		{
			for (int i = 0; i < value.Count; i++)
			{
				ChunkPoint chunkPoint = value[i];
				if (chunkPoint != null)
				{
					chunkPoint.worldPosition += shift;
					// The host drops generated points (removal distance of 0) that now fall
					// outside the grid and that no player can see.
					if (Raft_Network.IsHost && chunkPoint.RemoveDistanceFromRaft == 0f && GetChunkFromWorldPosition(chunkPoint.worldPosition) == null)
					{
						float viewDistance = ((chunkPoint.rule != null) ? chunkPoint.rule.ViewDistance : 400f);
						Network_Player network_Player = Helper.ClosestPlayerToPoint(chunkPoint.worldPosition, viewDistance, checkHeight: true);
						if (network_Player == null)
						{
							chunkPoint.OnDestroyed();
							value.RemoveAt(i);
							i--;
						}
					}
				}
			}
		}
		// Regenerates only one edge. Z takes precedence over X. For example, on a 3 by 3 grid a
		// negated shift.z below 0 regenerates row y=2, and one above 0 regenerates row 0. If both
		// components are 0, the whole grid is regenerated.
		if (Raft_Network.IsHost)
		{
			int num = 0;
			int num2 = numberOfChunks.x;
			int num3 = 0;
			int num4 = numberOfChunks.y;
			if (shift.z != 0f)
			{
				if (shift.z < 0f)
				{
					num3 = num4 - 1;
				}
				else
				{
					num4 = num3 + 1;
				}
			}
			else if (shift.x != 0f)
			{
				if (shift.x < 0f)
				{
					num = num2 - 1;
				}
				else
				{
					num2 = num + 1;
				}
			}
			for (int j = num3; j < num4; j++)
			{
				for (int k = num; k < num2; k++)
				{
					// New points are added only where they fit, so points already in these chunks
					// stay.
					GenerateChunkData(k, j);
				}
			}
		}
		// This is set on clients too, but only the host sends messages.
		isDirty = true;
	}

	public void RemoveSpawnerFromCurrentSpawners(ChunkPointType pointType)
	{
		if (Raft_Network.IsHost)
		{
			// Only the first spawner of this type in allChunkSpawners is removed.
			ObjectSpawner_Chunk spawner = GetSpawner(pointType);
			if (!(spawner == null) && currentSpawners.Contains(spawner))
			{
				currentSpawners.Remove(spawner);
			}
		}
	}

	public void AddSpawnerToCurrentSpawners(ChunkPointType pointType)
	{
		if (Raft_Network.IsHost)
		{
			ObjectSpawner_Chunk spawner = GetSpawner(pointType);
			AddSpawnerToCurrentSpawners(spawner);
		}
	}

	public void AddSpawnerToCurrentSpawners(ObjectSpawner_Chunk newSpawner)
	{
		if (Raft_Network.IsHost && !(newSpawner == null) && !currentSpawners.Contains(newSpawner))
		{
			currentSpawners.Add(newSpawner);
			// Sorting after each add keeps the list in descending priority.
			SortSpawnersByPriority();
		}
	}

	public ChunkPoint AddChunkPointForcibly(ChunkPointType pointType)
	{
		if (!Raft_Network.IsHost)
		{
			return null;
		}
		SO_ChunkSpawnRuleAsset ruleFromPointType = GetRuleFromPointType(pointType);
		if (ruleFromPointType == null)
		{
			Debug.Log("Can't force spawn chunkpoint with type " + pointType + " because no rule could be found for that type.");
			return null;
		}
		Vector3 position = RaftTransform.position;
		// The start position is the raft's position pushed out at a random angle and distance,
		// both taken from the rule's intervals.
		Vector3 dir = Helper.XZDirectionFromAngle(ruleFromPointType.SpawnAngle.GetRandomValue());
		position += dir * ruleFromPointType.SpawnDistanceFromRaft.GetRandomValue();
		ChunkPoint newPoint2 = new ChunkPoint
		{
			worldPosition = position,
			rule = ruleFromPointType,
			IsAddedByForce = true
		};
		bool pointFits;
		// The whole scan restarts after each failure, pushing the point 200 more units along the
		// same direction. For example, a start at 800 that fails twice ends at 1200. Only
		// DoesPointPassSpawnRules is tested here, not the overlap radii.
		do
		{
			pointFits = true;
			foreach (List<ChunkPoint> value2 in chunkPoints.Values)
			{
				for (int j = 0; j < value2.Count; j++)
				{
					ChunkPoint chunkPoint = value2[j];
					if (chunkPoint != null && chunkPoint != newPoint2)
					{
						bool num = newPoint2.rule.DoesPointPassSpawnRules(newPoint2, chunkPoint);
						if (!num)
						{
							pointFits = false;
							newPoint2.worldPosition += dir * 200f;
						}
						if (!num)
						{
							break;
						}
					}
				}
				if (!pointFits)
				{
					break;
				}
			}
		}
		while (!pointFits);
		// The point is removed once the raft is 250 units farther away than the point was when it
		// was created.
		newPoint2.RemoveDistanceFromRaft = newPoint2.worldPosition.DistanceXZ(RaftTransform.position) + 250f;
		AddChunkPoint(newPoint2);
		if (newPoint2.rule.BiomeZoneID != BiomeZone.BiomeZoneIdentifier.BIOME_NONE)
		{
			BiomeZoneManager.AddBiomeZone(new BiomeZone(newPoint2.rule.BiomeZoneID, newPoint2.worldPosition, newPoint2.rule.BiomeZoneRadius));
		}
		// Existing points that no longer fit are destroyed, unless their spawned object is active
		// in the hierarchy.
		foreach (List<ChunkPoint> value in chunkPoints.Values)
		{
			for (int i = 0; i < value.Count; i++)
			{
				ChunkPoint chunkPoint2 = value[i];
				if (chunkPoint2 != null && chunkPoint2 != newPoint2 && !DoesPointFit(chunkPoint2) && (!chunkPoint2.HasSpawnedObject || !chunkPoint2.spawnedObject.gameObject.activeInHierarchy))
				{
					chunkPoint2.OnDestroyed();
					value.RemoveAt(i);
					i--;
				}
			}
		}
		isDirty = true;
		return newPoint2;
	}

	/// <summary>
	/// Places a point at a fixed offset from the raft without testing whether it fits. It then
	/// destroys every other point that no longer fits, even one whose object is visible.
	/// </summary>
	public ChunkPoint AddChunkPointCheat(ChunkPointType pointType, Vector3 spawnerOffset)
	{
		if (!Raft_Network.IsHost)
		{
			return null;
		}
		SO_ChunkSpawnRuleAsset ruleFromPointType = GetRuleFromPointType(pointType);
		if (ruleFromPointType == null)
		{
			Debug.Log("Tried to add chunkpoint with type " + pointType + " but could not find any rule");
			return null;
		}
		ChunkPoint chunkPoint = new ChunkPoint
		{
			worldPosition = RaftTransform.position + spawnerOffset,
			IsAddedByForce = false,
			rule = ruleFromPointType
		};
		AddChunkPoint(chunkPoint);
		if (chunkPoint.rule.BiomeZoneID != BiomeZone.BiomeZoneIdentifier.BIOME_NONE)
		{
			BiomeZoneManager.AddBiomeZone(new BiomeZone(chunkPoint.rule.BiomeZoneID, chunkPoint.worldPosition, chunkPoint.rule.BiomeZoneRadius));
		}
		foreach (List<ChunkPoint> value in chunkPoints.Values)
		{
			for (int i = 0; i < value.Count; i++)
			{
				ChunkPoint chunkPoint2 = value[i];
				if (chunkPoint2 != null && chunkPoint2 != chunkPoint && !DoesPointFit(chunkPoint2))
				{
					chunkPoint2.OnDestroyed();
					value.RemoveAt(i);
					i--;
				}
			}
		}
		isDirty = true;
		return chunkPoint;
	}

	public void AddChunkPoint(ChunkPoint point)
	{
		if (point == null)
		{
			return;
		}
		// All placement tests use XZ distance, so the height is flattened to 0.
		point.worldPosition.y = 0f;
		if (chunkPoints == null)
		{
			chunkPoints = new Dictionary<ChunkPointType, List<ChunkPoint>>();
		}
		// A point with no rule takes the rule for its spawner's type. A point with neither is
		// dropped without notice.
		if (point.rule == null)
		{
			if (point.spawner == null)
			{
				return;
			}
			point.rule = GetRuleFromPointType(point.spawner.ChunkPointType);
			if (point.rule == null)
			{
				return;
			}
		}
		ChunkPointType chunkPointType = point.rule.ChunkPointType;
		if (chunkPoints.ContainsKey(chunkPointType))
		{
			chunkPoints[chunkPointType].Add(point);
			return;
		}
		List<ChunkPoint> list = new List<ChunkPoint>();
		list.Add(point);
		chunkPoints.Add(chunkPointType, list);
	}

	/// <summary>
	/// Rebuilds a point from a save or network record. It returns null, and adds nothing, if the
	/// rule or a recorded spawned object cannot be resolved.
	/// </summary>
	public ChunkPoint AddRGDChunkPoint(RGD_ChunkPoint rgdPoint)
	{
		if (rgdPoint == null)
		{
			return null;
		}
		SO_ChunkSpawnRuleAsset ruleFromPointType = GetRuleFromPointType(rgdPoint.chunkPointType);
		if (ruleFromPointType == null)
		{
			return null;
		}
		ChunkPoint chunkPoint = new ChunkPoint();
		chunkPoint.rule = ruleFromPointType;
		chunkPoint.worldPosition = rgdPoint.worldPosition.Value;
		chunkPoint.IsAddedByForce = rgdPoint.isAddedByForce;
		chunkPoint.spawner = GetSpawner((uint)rgdPoint.spawnerIndex);
		// A spawnable index of -1 means the record has no chosen spawnable.
		if (rgdPoint.spawnableUniqueIndex != -1 && chunkPoint.spawner != null)
		{
			chunkPoint.spawnableFloatingObject = chunkPoint.spawner.GetSpawnableFromIndex((uint)rgdPoint.spawnableUniqueIndex);
		}
		// The index is reset here and taken from the spawned object below, if there is one.
		chunkPoint.poolDuplicateIndex = -1;
		if (rgdPoint.hasSpawnedObject && chunkPoint.spawner != null)
		{
			chunkPoint.spawnedObject = chunkPoint.spawner.GetSpawnedObjectFromObjectIndex(rgdPoint.spawnedObjectIndex);
			if ((bool)chunkPoint.spawnedObject)
			{
				chunkPoint.poolDuplicateIndex = chunkPoint.spawnedObject.poolDuplicateIndex;
				chunkPoint.spawnedObject.gameObject.SetActiveSafe(rgdPoint.visible);
				// While the host is loading, an object more than 1 unit from its point is moved
				// back onto the point.
				if (Raft_Network.IsHost && SaveAndLoad.IsGameLoading)
				{
					float num = chunkPoint.spawnedObject.transform.position.DistanceXZ(chunkPoint.worldPosition);
					if (num > 1f)
					{
						Debug.Log("Fixed position of landmark(" + chunkPoint.spawnedObject.transform.name + ") because distance was to great compared to it's chunkpoint: " + num);
						chunkPoint.spawnedObject.transform.position = chunkPoint.worldPosition;
					}
				}
			}
		}
		if (rgdPoint.hasSpawnedObject && (chunkPoint.spawner == null || chunkPoint.spawnedObject == null))
		{
			return null;
		}
		AddChunkPoint(chunkPoint);
		return chunkPoint;
	}

	public void ClearAllChunkPoints()
	{
		if (chunkPoints != null)
		{
			foreach (List<ChunkPoint> value in chunkPoints.Values)
			{
				for (int i = 0; i < value.Count; i++)
				{
					if (value[i] != null)
					{
						value[i].OnDestroyed();
					}
				}
			}
			chunkPoints.Clear();
			isDirty = true;
		}
	}

	public void ClearChunkPoints(ChunkPointType pointType, uint safeZoneRadiusFromRaft = 0u)
	{
		if (chunkPoints == null)
		{
			return;
		}
		if (chunkPoints.ContainsKey(pointType))
		{
			List<ChunkPoint> points = chunkPoints[pointType];
			// Going backwards keeps the indices valid while items are removed.
			for (int i = points.Count - 1; i >= 0; i--)
			{
				ChunkPoint item = points[i];
				// A radius of 0 clears every point. Otherwise points strictly inside the radius
				// are kept: with 500, a point at 499 stays and one at 500 is removed.
				if (safeZoneRadiusFromRaft == 0 || !(RaftTransform.position.DistanceXZ(item.worldPosition) < safeZoneRadiusFromRaft))
				{
					item.OnDestroyed();
					points.RemoveAt(i);
				}
			}
			if (!chunkPoints[pointType].ContainsItems())
			{
				chunkPoints.Remove(pointType);
			}
		}
		// This is set even when the type had no points.
		isDirty = true;
	}

	public ObjectSpawner_Chunk GetSpawner(uint spawnerUniqueIndex)
	{
		if (!allChunkSpawners.ContainsItems())
		{
			return null;
		}
		return allChunkSpawners.Find((ObjectSpawner_Chunk s) => s.UniqueIndex == spawnerUniqueIndex);
	}

	public ObjectSpawner_Chunk GetSpawner(ChunkPointType pointType, BiomeZone biomeZone)
	{
		if (!allChunkSpawners.ContainsItems())
		{
			return null;
		}
		BiomeZone.BiomeZoneIdentifier biomeZoneID = ((biomeZone == null) ? BiomeZone.BiomeZoneIdentifier.BIOME_NONE : biomeZone.zoneID);
		// Looks for an exact match on type and biome first, then falls back to the first spawner
		// of that type. A null biome counts as BIOME_NONE.
		ObjectSpawner_Chunk objectSpawner_Chunk = allChunkSpawners.Find((ObjectSpawner_Chunk s) => s.ChunkPointType == pointType && s.BiomeZoneID == biomeZoneID);
		if (objectSpawner_Chunk == null)
		{
			return GetSpawner(pointType);
		}
		return objectSpawner_Chunk;
	}

	public ObjectSpawner_Chunk GetSpawner(ChunkPointType pointType)
	{
		if (!allChunkSpawners.ContainsItems())
		{
			return null;
		}
		return allChunkSpawners.Find((ObjectSpawner_Chunk s) => s.ChunkPointType == pointType);
	}

	/// <summary>
	/// Returns the stored list itself, so changing it changes the manager's state.
	/// </summary>
	public List<ChunkPoint> GetChunkPointsFromPointType(ChunkPointType pointType)
	{
		if (chunkPoints == null)
		{
			return null;
		}
		if (chunkPoints.ContainsKey(pointType))
		{
			return chunkPoints[pointType];
		}
		return null;
	}

	public Dictionary<ChunkPointType, List<ChunkPoint>> GetAllChunkPointsDictionary()
	{
		return chunkPoints;
	}

	/// <summary>
	/// Builds a new flat list of every point in every type.
	/// </summary>
	public List<ChunkPoint> GetAllChunkPointsList()
	{
		List<ChunkPoint> list = new List<ChunkPoint>();
		foreach (List<ChunkPoint> value in chunkPoints.Values)
		{
			if (value.ContainsItems())
			{
				list.AddRange(value);
			}
		}
		return list;
	}

	public SO_ChunkSpawnRuleAsset GetRuleFromPointType(ChunkPointType pointType)
	{
		for (int i = 0; i < allChunkPointRules.Length; i++)
		{
			if (allChunkPointRules[i].ChunkPointType == pointType)
			{
				return allChunkPointRules[i];
			}
		}
		return null;
	}

	public bool DoesLineIntersectWithChunkPoints(Vector3 lineStart, Vector3 lineEnd)
	{
		foreach (List<ChunkPoint> value in chunkPoints.Values)
		{
			foreach (ChunkPoint item in value)
			{
				// Only XZ positions are compared, and each point's overlap radius gets a 1.3
				// margin.
				if (item != null && !(item.rule == null) && Helper.IsLineIntersectingCircle(lineStart.XZOnly(), lineEnd.XZOnly(), item.worldPosition.XZOnly(), item.rule.CollisionOverlapRadius * 1.3f))
				{
					return true;
				}
			}
		}
		return false;
	}

	private void SortSpawnersByPriority()
	{
		if (currentSpawners.ContainsItems())
		{
			// OrderBy is stable, so after Reverse the spawners are in descending priority, and
			// spawners with equal priority end up in reverse of their earlier order.
			currentSpawners = currentSpawners.OrderBy((ObjectSpawner_Chunk s) => s.Priority).ToList();
			currentSpawners.Reverse();
		}
	}

	private void InitializeChunks()
	{
		chunks = new Chunk[numberOfChunks.x, numberOfChunks.y];
		for (int i = 0; i < numberOfChunks.y; i++)
		{
			for (int j = 0; j < numberOfChunks.x; j++)
			{
				Chunk chunk = new Chunk();
				chunk.size = ChunkSize;
				// On the default grid, the chunk positions on each axis are -1000, 0 and 1000.
				chunk.worldPosition = BottomLeftCorner + Vector3.right * j * ChunkSize + Vector3.forward * i * ChunkSize;
				chunks[j, i] = chunk;
			}
		}
	}

	public void GenerateChunkDataStartOfGame()
	{
		for (int i = 0; i < numberOfChunks.y; i++)
		{
			for (int j = 0; j < numberOfChunks.x; j++)
			{
				// A chunk is skipped only when both its column and its row fall inside the empty
				// intervals, so the empty area is a rectangle.
				if (!emptyAtStartXInterval.IsInsideOfIntervalInclusive(j) || !emptyAtStartYInterval.IsInsideOfIntervalInclusive(i))
				{
					Chunk chunk = chunks[j, i];
					GenerateChunkData(chunk);
				}
			}
		}
		// Afterwards, a small landmark is placed 500 units along +Z from the raft, and any points
		// it overlaps are removed.
		AddChunkPointCheat(ChunkPointType.Landmark_Small, new Vector3(0f, 0f, 500f));
	}

	public void GenerateChunkDataAllChunks()
	{
		Chunk[,] array = chunks;
		int upperBound = array.GetUpperBound(0);
		int upperBound2 = array.GetUpperBound(1);
		for (int i = array.GetLowerBound(0); i <= upperBound; i++)
		{
			for (int j = array.GetLowerBound(1); j <= upperBound2; j++)
			{
				Chunk chunk = array[i, j];
				if (chunk != null)
				{
					GenerateChunkData(chunk);
				}
			}
		}
		isDirty = true;
	}

	private List<ChunkPoint> GenerateChunkData(int chunkX, int chunkY)
	{
		if (!ChunkIndexWithinRange(chunkX, chunkY))
		{
			return null;
		}
		Chunk chunk = chunks[chunkX, chunkY];
		if (chunk == null)
		{
			return null;
		}
		return GenerateChunkData(chunk);
	}

	private List<ChunkPoint> GenerateChunkData(Chunk chunk)
	{
		if (chunk == null)
		{
			return null;
		}
		if (!currentSpawners.ContainsItems())
		{
			return null;
		}
		List<ChunkPoint> list = new List<ChunkPoint>();
		// Spawners run in priority order, so higher-priority types place their points first and
		// claim the space.
		for (int i = 0; i < currentSpawners.Count; i++)
		{
			ObjectSpawner_Chunk objectSpawner_Chunk = currentSpawners[i];
			if (!(objectSpawner_Chunk == null))
			{
				List<ChunkPoint> list2 = GenerateChunkData(chunk, objectSpawner_Chunk.ChunkPointType);
				if (list2.ContainsItems())
				{
					list.AddRange(list2);
				}
			}
		}
		return list;
	}

	private List<ChunkPoint> GenerateChunkData(Chunk chunk, ChunkPointType pointType)
	{
		if (chunk == null)
		{
			return null;
		}
		SO_ChunkSpawnRuleAsset ruleFromPointType = GetRuleFromPointType(pointType);
		List<ChunkPoint> list = new List<ChunkPoint>();
		// The count comes from the rule's SpawnsPerChunk. With no rule the count is 1, but nothing
		// is created because the body needs the rule.
		for (int num = ((ruleFromPointType == null) ? 1 : ruleFromPointType.SpawnsPerChunk.GetRandomValue()), i = 0; i < num; i++)
		{
			if (ruleFromPointType != null && ruleFromPointType.TestSpawnChance())
			{
				ChunkPoint chunkPoint = new ChunkPoint();
				// Each try rolls the spawn chance and picks a random point in the chunk. The point
				// is kept only if it fits, and the method returns only the points it kept.
				chunkPoint.worldPosition = chunk.GetRandomPoint();
				chunkPoint.rule = ruleFromPointType;
				if (DoesPointFit(chunkPoint))
				{
					list.Add(chunkPoint);
					AddChunkPoint(chunkPoint);
				}
			}
		}
		return list;
	}

	private bool DoesPointFit(ChunkPoint pointToCheck)
	{
		if (pointToCheck == null)
		{
			// Returns false when the point is null or the dictionary is missing.
			return false;
		}
		if (chunkPoints == null)
		{
			return false;
		}
		Vector3 worldPosition = pointToCheck.worldPosition;
		float collisionOverlapRadius = pointToCheck.rule.CollisionOverlapRadius;
		foreach (List<ChunkPoint> value in chunkPoints.Values)
		{
			for (int i = 0; i < value.Count; i++)
			{
				ChunkPoint chunkPoint = value[i];
				if (chunkPoint != null && chunkPoint != pointToCheck)
				{
					float num = worldPosition.DistanceXZ(chunkPoint.worldPosition);
					float collisionOverlapRadius2 = chunkPoint.rule.CollisionOverlapRadius;
					float num2 = collisionOverlapRadius + collisionOverlapRadius2;
					// Two points clash when their centres are no farther apart than the sum of
					// their radii. For example, radii of 100 and 150 reject a distance of 250 or
					// less.
					if (num <= num2)
					{
						return false;
					}
					if (!pointToCheck.rule.DoesPointPassSpawnRules(pointToCheck, chunkPoint))
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	private bool ChunkIndexWithinRange(int xIndex, int yIndex)
	{
		if (chunks == null)
		{
			return false;
		}
		if (xIndex >= 0 && xIndex < chunks.GetLength(0) && yIndex >= 0)
		{
			return yIndex < chunks.GetLength(1);
		}
		return false;
	}

	private Chunk GetChunkFromWorldPosition(Vector3 worldPosition)
	{
		if (numberOfChunks == Vector2.zero)
		{
			return null;
		}
		// Moves the grid's corner to the origin before dividing. For example, on a 3 by 3 grid,
		// (-1200, 0, 400) becomes (300, 1900), which is index (0, 1). An x of 1600 gives index 3,
		// which is out of range, so the method returns null.
		Vector3 vector = worldPosition + new Vector3(TotalChunkWidth / 2f, 0f, TotalChunkHeight / 2f);
		int xIndex = Mathf.FloorToInt(vector.x / (float)ChunkSize);
		int yIndex = Mathf.FloorToInt(vector.z / (float)ChunkSize);
		if (ChunkIndexWithinRange(xIndex, yIndex))
		{
			return chunks[xIndex, yIndex];
		}
		return null;
	}

	private void SendMessageRefreshPoints()
	{
		if (Raft_Network.IsHost)
		{
			// Sends the full point list reliably to every other peer.
			Message_ChunkManager_ChunkPoints message_ChunkManager_ChunkPoints = new Message_ChunkManager_ChunkPoints(Messages.ChunkManager_RefreshChunkPoints, network.NetworkIDManager, ObjectIndex, GetAllChunkPointsList());
			network.RPC(message_ChunkManager_ChunkPoints, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.ChunkManager_Create:
		{
			Message_ChunkManager_ChunkPoints message_ChunkManager_ChunkPoints2 = msg as Message_ChunkManager_ChunkPoints;
			// Takes the network object index from the message, then adds the points without
			// clearing the existing ones first.
			ObjectIndex = message_ChunkManager_ChunkPoints2.NetworkID_ObjectIndex;
			if (message_ChunkManager_ChunkPoints2.rgdChunkPoints.ContainsItems())
			{
				for (int j = 0; j < message_ChunkManager_ChunkPoints2.rgdChunkPoints.Length; j++)
				{
					AddRGDChunkPoint(message_ChunkManager_ChunkPoints2.rgdChunkPoints[j]);
				}
			}
			return false;
		}
		case Messages.ChunkManager_ClearChunkPoints:
			ClearAllChunkPoints();
			return false;
		case Messages.ChunkManager_RefreshChunkPoints:
		{
			// Existing points are cleared without calling OnDestroyed, then rebuilt from the
			// host's list.
			chunkPoints.Clear();
			Message_ChunkManager_ChunkPoints message_ChunkManager_ChunkPoints = msg as Message_ChunkManager_ChunkPoints;
			if (message_ChunkManager_ChunkPoints.rgdChunkPoints.ContainsItems())
			{
				for (int i = 0; i < message_ChunkManager_ChunkPoints.rgdChunkPoints.Length; i++)
				{
					AddRGDChunkPoint(message_ChunkManager_ChunkPoints.rgdChunkPoints[i]);
				}
			}
			return false;
		}
		default:
			return base.Deserialize(msg, remoteID);
		}
	}
}
