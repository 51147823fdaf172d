/*
 * Picks a random subset of its spawners to be allowed to spawn, on Awake and again on every
 * OnEnable. Awake also calls AwakeCall on each spawner after the first pick, so the spawners
 * receive their ShouldSpawn flags before their own setup runs. The subset size comes from one roll
 * per spawner against spawnPercent, raised to minimumSpawnAmount and optionally capped at
 * maximumSpawnAmount. ArrayRandomizer then chooses that many distinct indexes.
 */
using System.Collections.Generic;
using UnityEngine;

public class LandmarkEntityCollection : MonoBehaviour
{
    [Range(0, 100)]
    public float spawnPercent = 100;
    public LandmarkEntitySpawner[] spawners;

    [SerializeField] private int minimumSpawnAmount;

    [SerializeField] private bool capSpawnAmount;
    [SerializeField] private int maximumSpawnAmount;

    private void Awake()
    {
        InitIfSpawnersShouldSpawn();
        AwakeSpawners();        
    }

    private void OnEnable()
    {
        InitIfSpawnersShouldSpawn();
    }

    /// <summary>
    /// Only does work in the editor outside play mode; it logs duplicate spawnerIndex values and
    /// null entries.
    /// </summary>
    private void InspectorCode()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            //check if index numbers aren't duplicate
            List<uint> indexes = new List<uint>();
            for (int i = 0; i < spawners.Length; i++)
            {
                var s = spawners[i];
                if (s != null)
                {
                    if (!indexes.Contains(s.spawnerIndex))
                    {
                        indexes.Add(s.spawnerIndex);
                    }
                    else
                    {
                        Debug.LogError("LandmarkEntitySpawner index duplicate ", s);
                    }
                }
                else
                {
                    Debug.Log("A spawner is null", gameObject);
                }
            }
        }
    }

    private int CalculateSpawnAmount()
    {
        int iterationAmount = 0;

        for (int i = 0; i < spawners.Length; i++)
        {
            // Random.Range with ints returns 0 to 99, so spawnPercent 100 always passes and 0
            // never does.
            if (Random.Range(0, 100) < spawnPercent)
            {
                iterationAmount++; 
            }
        }

        // Example: with 5 spawners and 2 passing rolls, a minimum of 3 gives 3; with the cap on, a
        // maximum of 1 and 4 passes gives 1. The minimum is checked first, so it wins over a
        // smaller maximum.
        if (iterationAmount < minimumSpawnAmount)
        {
            iterationAmount = minimumSpawnAmount; 
        }
        else if (capSpawnAmount && iterationAmount > maximumSpawnAmount)
        {
            iterationAmount = maximumSpawnAmount; 
        }
        return iterationAmount;
    }

    private void InitIfSpawnersShouldSpawn()
    {
        List<int> randomIndexes = ArrayRandomizer.GenerateRandom(CalculateSpawnAmount(), 0, spawners.Length);

        for (int i = 0; i < spawners.Length; i++)
        {
            // Every spawner's flag is overwritten, so spawners that are not chosen get false.
            spawners[i].ShouldSpawn = randomIndexes.Contains(i);
        }
    }

    private void AwakeSpawners()
    {
        for (int i = 0; i < spawners.Length; i++)
        {
            spawners[i].AwakeCall();
        }
    }

    private void RandomizeSpawnerEntities()
    {
        for (int i = 0; i < spawners.Length; i++)
        {
            spawners[i].SetRandomEntityType();
        }
    }

    /// <summary>
    /// Also includes spawners whose entity still exists but is dead.
    /// </summary>
    public List<LandmarkEntitySpawner> GetSpawnersWhichHaventSpawned()
    {
        List<LandmarkEntitySpawner> nonSpawnedEntities = new List<LandmarkEntitySpawner>();

        foreach (LandmarkEntitySpawner landmarkEntitySpawner in spawners)
        {
            if (landmarkEntitySpawner.spawnedEntityBehaviour == null || landmarkEntitySpawner.spawnedEntityBehaviour.networkEntity.IsDead)
            {
                nonSpawnedEntities.Add(landmarkEntitySpawner);
            }
        }

        return nonSpawnedEntities;
    }
}
