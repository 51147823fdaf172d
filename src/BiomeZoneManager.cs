/*
 * Keeps a static registry of biome zones and decides each frame which zone the local player is in.
 * It broadcasts spawn, despawn, enter and exit through static delegates. Zones are added and
 * removed through the static methods, their centres move with world shifts, and zones that drift
 * beyond the chunk area are dropped. Because the list, the current biome and the delegates are
 * static, they outlive any single instance, so they are cleared on destroy or on returning to the
 * main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BiomeZoneManager : MonoBehaviour, SceneEventInterface
{
	public static List<BiomeZone> biomeZones = new List<BiomeZone>();

	public static Action<BiomeZone> OnSpawnZone;

	public static Action<BiomeZone> OnZoneDespawn;

	public static Action<BiomeZone> OnEnterZone;

	public static Action<BiomeZone> OnExitZone;

	private Transform _raftTransform;

	private static BiomeZone currentBiome;

	private Network_Player networkPlayer;

	/// <summary>
	/// Fetched from the GameManager singleton on first use and cached; it is fetched again only
	/// while the cached value is null.
	/// </summary>
	public Transform RaftTransform
	{
		get
		{
			if (_raftTransform == null)
			{
				_raftTransform = SingletonGeneric<GameManager>.Singleton.raftTransform;
			}
			return _raftTransform;
		}
	}

	private void Start()
	{
		networkPlayer = ComponentManager<Network_Player>.Value;
		WorldShiftManager.OnWorldShift += OnWorldShift;
	}

	private void Update()
	{
		// Only the instance on the local player runs zone checks, so enter and exit events reflect
		// that player alone.
		if (!(networkPlayer == null) && networkPlayer.IsLocalPlayer)
		{
			CheckIfPlayersAreInBounds();
		}
	}

	private void OnDrawGizmos()
	{
	}

	private void OnDestroy()
	{
		CleanUp();
	}

	private void CleanUp()
	{
		// Clearing the static delegates keeps subscribers from an ended session from being invoked
		// in a later scene.
		currentBiome = null;
		OnExitZone = null;
		OnEnterZone = null;
		OnZoneDespawn = null;
		OnSpawnZone = null;
		biomeZones?.Clear();
		WorldShiftManager.OnWorldShift -= OnWorldShift;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.QuitToMainMenu)
		{
			CleanUp();
		}
	}

	private void OnWorldShift(Vector3 shift)
	{
		ChunkManager chunkManager = ComponentManager<ChunkManager>.Value;
		for (int i = 0; i < biomeZones.Count; i++)
		{
			BiomeZone biomeZone = biomeZones[i];
			biomeZone.position -= shift;
			// Centres follow the shifted origin, and a zone is dropped once its horizontal
			// distance from the origin exceeds the chunk width plus its radius. With width 1000
			// and radius 200, a zone at 1300 is removed; the i-- keeps the next zone from being
			// skipped after the removal.
			if (chunkManager != null && biomeZone.position.DistanceXZ(Vector3.zero) > chunkManager.TotalChunkWidth + biomeZone.radius)
			{
				RemoveBiomeZone(biomeZone);
				i--;
			}
		}
	}

	public static void SendOnSpawnZone(BiomeZone biome)
	{
		OnSpawnZone?.Invoke(biome);
	}

	public static void SendOnZoneDespawn(BiomeZone biome)
	{
		OnZoneDespawn?.Invoke(biome);
	}

	public static void SendOnEnterZone(BiomeZone biome, bool changeToBiome = false)
	{
		if (changeToBiome)
		{
			currentBiome = biome;
		}
		OnEnterZone?.Invoke(biome);
	}

	public static void SendOnExitZone(BiomeZone biome, bool removeCurrentBiome = false)
	{
		if (removeCurrentBiome)
		{
			currentBiome = null;
		}
		OnExitZone?.Invoke(biome);
	}

	public bool IsPlayerInRangeOfBiome(BiomeZone zone)
	{
		// The edge counts as inside here (<=), while GetBiomeAtPoint requires a distance strictly
		// below the radius.
		if (networkPlayer.transform.position.DistanceXZ(zone.position) <= zone.radius)
		{
			return true;
		}
		return false;
	}

	public static void AddBiomeZone(BiomeZone zone)
	{
		// BiomeZone defines no equality of its own, so duplicates are detected by reference, and
		// re-adding the same instance sends no second spawn event.
		if (!biomeZones.Contains(zone))
		{
			biomeZones.Add(zone);
			SendOnSpawnZone(zone);
		}
	}

	public static void RemoveBiomeZone(BiomeZone zone)
	{
		if (zone != null && biomeZones != null && biomeZones.Contains(zone))
		{
			biomeZones.Remove(zone);
			SendOnZoneDespawn(zone);
		}
	}

	public static BiomeZone GetBiomeAtPoint(Vector3 point)
	{
		BiomeZone result = null;
		// Zones more than 99999 units away are never returned. Among zones that contain the point,
		// the one with the nearest centre wins, which settles overlaps.
		float num = 99999f;
		for (int i = 0; i < biomeZones.Count; i++)
		{
			float num2 = biomeZones[i].position.DistanceXZ(point);
			if (num2 < biomeZones[i].radius && num2 < num)
			{
				result = biomeZones[i];
				num = num2;
			}
		}
		return result;
	}

	public static BiomeZone GetClosestBiomeTo(Vector3 point)
	{
		BiomeZone result = null;
		float num = 99999f;
		for (int i = 0; i < biomeZones.Count; i++)
		{
			float num2 = biomeZones[i].position.DistanceXZ(point);
			if (num2 < num)
			{
				result = biomeZones[i];
				num = num2;
			}
		}
		return result;
	}

	public static BiomeZone GetCurrentBiome()
	{
		return currentBiome;
	}

	/// <summary>
	/// With no current biome, the nearest zone is entered only if the player is within its radius.
	/// When the nearest zone changes, the old zone is exited and the new one entered at once,
	/// without a range check. If the player is outside that new zone, the next frame's range check
	/// exits it and clears the current biome.
	/// </summary>
	private void CheckIfPlayersAreInBounds()
	{
		if (biomeZones.Count == 0)
		{
			return;
		}
		BiomeZone closestBiomeTo = GetClosestBiomeTo(networkPlayer.transform.position);
		if (currentBiome == null)
		{
			if (closestBiomeTo != null && IsPlayerInRangeOfBiome(closestBiomeTo))
			{
				SendOnEnterZone(closestBiomeTo, changeToBiome: true);
			}
		}
		else if (currentBiome != closestBiomeTo)
		{
			// No clearing is needed here, because the enter call right after overwrites
			// currentBiome.
			SendOnExitZone(currentBiome);
			SendOnEnterZone(closestBiomeTo, changeToBiome: true);
		}
		else if (!IsPlayerInRangeOfBiome(currentBiome))
		{
			SendOnExitZone(currentBiome, removeCurrentBiome: true);
		}
	}
}
