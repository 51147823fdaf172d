/*
 * Spawns one AI entity at its own position through Network_Host_Entities. AwakeCall picks a random
 * entity type and, on the host, subscribes to the parent Landmark's reset and remove events. On a
 * reset, the host rerolls the type and, if allowed, goes through TryToSpawnEntity to CreateEntity.
 * CreateEntity requires ShouldSpawn unless forced, and it also requires game-mode permission.
 * Restore recreates a saved entity after a short delay, and enabling or disabling the spawner
 * mirrors the entity's active state. Subclasses change behaviour by overriding AwakeCall,
 * TryToSpawnEntity and CreateEntity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LandmarkEntitySpawner : MonoBehaviour
{
    public Color gizmoColor = Color.magenta;

    public uint spawnerIndex;

    /// <summary>
    /// SetRandomEntityType chooses one entry uniformly from this array.
    /// </summary>
    public AI_NetworkBehaviourType[] spawnabeEntityTypes; // pick at random at start

    [HideInInspector]
    public AI_NetworkBehaviourType entityType = AI_NetworkBehaviourType.None;

    [SerializeField]
    private bool spawnOnLandmarkReset = true;

    public bool setStartRotation;
    public WaypointHandler waypointHandler;

    public Transform referencePoint;

    /// <summary>
    /// Written by LandmarkEntityCollection for each spawner.
    /// </summary>
    private bool shouldSpawn;

    public Landmark landmark;

    protected Network_Host_Entities networkHostEntities;

    /// <summary>
    /// Holds the last created entity and is not cleared when it dies, which is why HasSpawnedEntity
    /// also checks IsDead; DisconnectCurrentEntityFromSpawner clears it.
    /// </summary>
    public AI_NetworkBehaviour spawnedEntityBehaviour;

    [HideInInspector]
    public bool ShouldSpawn
    {
        get => shouldSpawn;
        set => shouldSpawn = value;
    }

    public virtual void AwakeCall()
    {
        SetRandomEntityType();
        landmark = GetComponentInParent<Landmark>();
        // Events are subscribed only on the host, so clients never spawn or kill entities through
        // landmark resets.
        if (landmark == null)
        {
            Debug.LogError("Can't find landmark, " + gameObject.name);
        }
        else if (Raft_Network.IsHost)
        {
            landmark.OnLandmarkReset += OnLandmarkReset;
            landmark.OnLandmarkRemoved += OnLandmarkRemoved;
        }
    }

    protected virtual void Start()
    {
        networkHostEntities = ComponentManager<Network_Host_Entities>.Value;
    }

    protected virtual void OnDisable()
    {
        if (spawnedEntityBehaviour != null)
        {
            // The entity's active state follows the spawner's, so a disabled landmark also hides
            // its entity.
            spawnedEntityBehaviour.gameObject.SetActiveSafe(false);
        }
    }

    protected virtual void OnEnable()
    {
        if (spawnedEntityBehaviour != null)
        {
            spawnedEntityBehaviour.gameObject.SetActiveSafe(true);
        }
    }

    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = new Color(gizmoColor.r, gizmoColor.g, gizmoColor.b, 0.5f);
        Gizmos.DrawSphere(transform.position, 1);
    }

    private void OnLandmarkReset()
    {
        if (!Raft_Network.IsHost)
        {
            return;
        }
        // Resets during a save load spawn nothing; saved entities come back through Restore
        // instead.
        if (SaveAndLoad.IsGameLoading)
        {
            return; 
        }

        // The type is rerolled even when spawning on reset is turned off.
        SetRandomEntityType();

        if (!spawnOnLandmarkReset)
        {
            return;
        }

        TryToSpawnEntity();
    }
    private void OnLandmarkRemoved()
    {
        if (Raft_Network.IsHost && spawnedEntityBehaviour != null)
        {
            // Reports the spawned entity as dead over the network when its landmark is removed.
            NetworkIDManager.SendIDBehaviourDead(spawnedEntityBehaviour.ObjectIndex, typeof(AI_NetworkBehaviour), true);
        }
    }

    public void Restore(RGD_LandmarkSpawner rgdSpawner)
    {
        if (rgdSpawner != null && rgdSpawner.spawnedEntityData != null)
        {
            // Runs on GameManager.Singleton because Unity cannot start a coroutine on an inactive
            // MonoBehaviour.
            GameManager.Singleton.StartCoroutine(RestoreLate(rgdSpawner));
        }
    }

    protected virtual IEnumerator RestoreLate(RGD_LandmarkSpawner rgdSpawner)
    {
        yield return new WaitForSeconds(0.1f);
        if (networkHostEntities == null)
        {
            networkHostEntities = ComponentManager<Network_Host_Entities>.Value;
        }

        // The saved type replaces whatever type was rolled at random.
        entityType = rgdSpawner.spawnedEntityData.networkBehaviourType;


        RGD_AI_NetworkBehaviour data = rgdSpawner.spawnedEntityData;
        spawnedEntityBehaviour = networkHostEntities.CreateAINetworkBehaviour(data.networkBehaviourType, data.position.Value, data.scaleSize, data.aiObjectIndex, data.aiEntityObjectIndex, this);


        if (spawnedEntityBehaviour != null)
        {
            data.RestoreAINetworkBehaviour(spawnedEntityBehaviour);
        }
    }    

    public void DisconnectCurrentEntityFromSpawner()
    {
        if (spawnedEntityBehaviour != null)
        {
            spawnedEntityBehaviour.connectedSpawner = null;
            spawnedEntityBehaviour = null;
        }
    }

    public virtual void OnEntityConnectedToSpawner()
    {
        
    }

    public void ManuallySpawn()
    {
        CreateEntity(true);
    }

    protected bool HasSpawnedEntity()
    {
        // A ButlerBot counts as spawned even after death, so repeating spawners never replace it.
        if (spawnedEntityBehaviour != null && spawnedEntityBehaviour.behaviourType == AI_NetworkBehaviourType.ButlerBot)
        {
            return true; //if is butler spawner
        }
        return spawnedEntityBehaviour != null && !spawnedEntityBehaviour.networkEntity.IsDead;
    }

    private void SpawnFake()
    {
        SetRandomEntityType();
        CreateEntity();
    }

    public void SetRandomEntityType()
    {
        if (spawnabeEntityTypes == null || spawnabeEntityTypes.Length == 0)
        {
            Debug.Log("spawnable entity types are not set in: " + transform.name + transform.root.name);
            return;
        }
        int randomIndex = Random.Range(0, spawnabeEntityTypes.Length);
        entityType = spawnabeEntityTypes[randomIndex];
    }

    /// <summary>
    /// Only StoneBird and PufferFish can be turned off by the game mode; every other type is
    /// allowed.
    /// </summary>
    private bool ShouldEntityBeSpawnedInGamemode(SO_GameModeValue gameMode, AI_NetworkBehaviourType type)
    {
        bool shouldEntityBeSpawned = true;
        switch (type)
        {
            case AI_NetworkBehaviourType.StoneBird:
                {
                    if(gameMode.stonebirdVariables.shouldSpawn == false)
                    {
                        shouldEntityBeSpawned = false;
                    }
                    break;
                }
            case AI_NetworkBehaviourType.PufferFish:
                {
                    if(gameMode.pufferfishVariables.shouldSpawn == false)
                    {
                        shouldEntityBeSpawned = false;
                    }
                    break;
                }
        }

        return shouldEntityBeSpawned;
    }

    protected virtual AI_NetworkBehaviour CreateEntity(bool forceShouldSpawn = false)
    {
        // A forced spawn skips ShouldSpawn but still has to pass the game-mode check.
        if (!forceShouldSpawn)  
        {
            if (!ShouldSpawn)
            {
                return null;
            }            
        }

        SO_GameModeValue gameModeValue = GameModeValueManager.GetCurrentGameModeValue();
        if(ShouldEntityBeSpawnedInGamemode(gameModeValue, entityType) == false)
        {
            return null;
        }

        if (networkHostEntities == null)
        {
            networkHostEntities = ComponentManager<Network_Host_Entities>.Value;
        }

        if (networkHostEntities != null)
        {
            // Overwrites spawnedEntityBehaviour with the new entity.
            spawnedEntityBehaviour = networkHostEntities.CreateAINetworkBehaviour(entityType, transform.position, this);
            return spawnedEntityBehaviour;
        }
        return null;
    }

    protected virtual void TryToSpawnEntity()
    {
        CreateEntity(); 
    }
}
