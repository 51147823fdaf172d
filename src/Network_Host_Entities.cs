/*
 * Spawns and registers networked AI creatures and seagulls, and keeps joining peers in step with
 * the host's spawns. On the host, a new AI behaviour gets two fresh object indexes from
 * SaveAndLoad. It is instantiated from a prefab list matched by type, registered with
 * NetworkIDManager and announced to other peers by an unreliable RPC. Clients rebuild the same
 * objects in Deserialize, reusing the host's indexes so later messages resolve to them. After a
 * saved game loads, queued AI records are recreated after a short delay, and a separate delayed
 * check spawns a shark if none is found.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Network_Host_Entities : MonoBehaviour_ID_Network
{
    /// <summary>
    /// Gates the initial shark in Start and the post-load respawn check; CreateShark does not
    /// consult it.
    /// </summary>
    [SerializeField]
    bool spawnShark = true;

    /// <summary>
    /// Searched in order by behaviourType, and the first match wins; null entries are logged and
    /// skipped.
    /// </summary>
    [SerializeField]
    AI_NetworkBehaviour[] AINetworkBehaviourPrefabs;
    [SerializeField]
    private Seagull seagullPrefab;
    [SerializeField]
    private int seagullMaxCount = 2;

    public bool spawnSeagulls = true;

    [HideInInspector]
    public List<RGD_AI_NetworkBehaviour> rgdAINetworkBehaviour = new List<RGD_AI_NetworkBehaviour>();

    /// <summary>
    /// Cached in Start; CreateSeagull and the host-side create re-fetch it when still null, since
    /// they can run before Start.
    /// </summary>
    Raft_Network network;

    int sharkCount = 0;

    int seagullCount = 0;

    public int SharkCount
    {
        get { return this.sharkCount; }
        set { this.sharkCount = value; }
    }

    public int SeagullCount
    {
        get { return seagullCount; }
        set { seagullCount = value; }
    }

    /// <summary>
    /// Registering in Awake lets other components find this instance before any Start runs. Only a
    /// host loading a saved game listens for LoadComplete, so that it can check for a missing
    /// shark.
    /// </summary>
    void Awake()
    {
        ComponentManager<Network_Host_Entities>.Value = this;

        if (Raft_Network.IsHost && !GameManager.IsInNewGame)
        {
            SaveAndLoad.LoadComplete += CheckSharkRespawnLateStarter;
        }
    }

    void Start()
    {
        network = ComponentManager<Raft_Network>.Value;

        if (Raft_Network.IsHost)
        {
            // Only the host rebuilds saved AI; clients receive those creatures through create
            // messages instead.
            SaveAndLoad.LoadRGDAINetworkBehaviours += OnLoadRGDAINetworkBehaviors;

            // A new game gives this component a fresh object index and registers it. Every message
            // built here uses that ObjectIndex as its target on other peers.
            if (GameManager.IsInNewGame)
            {
                ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

                NetworkIDManager.AddNetworkID(this);
            }

            // New and quick-start games spawn the first shark here; loaded games rely on
            // CheckSharkRespawn instead.
            if (GameManager.IsInNewGame || GameManager.QuickStartGame)
            {
                if (spawnShark)
                {
                    CreateAINetworkBehaviour(AI_NetworkBehaviourType.Shark, GetSharkSpawnPosition(), null);
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Static events must be unsubscribed so they never call into a destroyed component;
        // removing a handler that was never added has no effect.
        SaveAndLoad.LoadComplete -= CheckSharkRespawnLateStarter;
        SaveAndLoad.LoadRGDAINetworkBehaviours -= OnLoadRGDAINetworkBehaviors;
    }

    private void OnLoadRGDAINetworkBehaviors()
    {
        StartCoroutine(LoadRGDAINetworkBehaviorsLate());
    }

    IEnumerator LoadRGDAINetworkBehaviorsLate()
    {
        // Scaled game time, so the rebuild waits longer or never happens while timeScale is low or
        // zero.
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < rgdAINetworkBehaviour.Count; i++)
        {
            RGD_AI_NetworkBehaviour rGD_AI_NetworkBehaviour = rgdAINetworkBehaviour[i];
            if (rGD_AI_NetworkBehaviour != null)
            {
                // Calls the six-argument overload directly, reusing the saved scale and indexes so
                // references stored by index still resolve; that overload sends no create RPC.
                AI_NetworkBehaviour aINetworkBehaviour = CreateAINetworkBehaviour(rGD_AI_NetworkBehaviour.networkBehaviourType, rGD_AI_NetworkBehaviour.position.Value, rGD_AI_NetworkBehaviour.scaleSize, rGD_AI_NetworkBehaviour.aiObjectIndex, rGD_AI_NetworkBehaviour.aiEntityObjectIndex);
                if (aINetworkBehaviour != null)
                {
                    // Saved state is applied only when a prefab for the saved type was found.
                    rGD_AI_NetworkBehaviour.RestoreAINetworkBehaviour(aINetworkBehaviour);
                }
            }
        }

        // Clearing stops a later load event from rebuilding the same records twice.
        rgdAINetworkBehaviour.Clear();
    }


    /// <summary>
    /// Runs on both peers: the host calls it to spawn, and clients reach it through Deserialize
    /// with the host's indexes. It returns null when the game mode disables seagulls or the count
    /// cap is reached.
    /// </summary>
    public Seagull CreateSeagull(Vector3 position, uint entityObjectIndex, uint objectIndex, uint behaviourIndex)
    {
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }

        if (!GameModeValueManager.GetCurrentGameModeValue().seagullVariables.shouldSpawn)
        {
            return null;
        }

        if (seagullCount >= seagullMaxCount)
        {
            return null;
        }

        Seagull seagull = Instantiate(seagullPrefab, position, Quaternion.identity);

        seagull.ObjectIndex = objectIndex;
        seagull.BehaviourIndex = behaviourIndex;
        seagull.entityComponent.ObjectIndex = entityObjectIndex;
       
        // The pickup item's network ID shares the seagull's object index, so both resolve from one
        // index.
        seagull.pickupItem.networkID.ObjectIndex = seagull.ObjectIndex;
        NetworkIDManager.AddNetworkID(seagull.pickupItem.networkID);

        NetworkIDManager.AddNetworkIDTick(seagull);
        NetworkIDManager.AddNetworkID(seagull);
        NetworkIDManager.AddNetworkID(seagull.entityComponent);

        // Only the host broadcasts, so a client building a seagull from a message does not echo it
        // back.
        if (Raft_Network.IsHost)
        {
            network.RPC(new Message_Seagull_Create(Messages.Seagull_Create, ComponentManager<NetworkIDManager>.Value, ObjectIndex, seagull), Target.Other, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
        }
        return seagull;
    }

    /// <summary>
    /// Coroutine; start it with StartCoroutine. After timeDelay it spawns a creature of the given
    /// type at GetSharkSpawnPosition, and only on the host.
    /// </summary>
    public IEnumerator CreateShark(float timeDelay, Vector3 position, AI_NetworkBehaviourType type)
    {
        yield return new WaitForSeconds(timeDelay);

        if (Raft_Network.IsHost)
        {
            CreateAINetworkBehaviour(type, GetSharkSpawnPosition(), null);
        }
    }

    /// <summary>
    /// Host-only entry point that allocates the behaviour's and its entity's indexes. It passes
    /// scale -1 to request a random size. The message is then built from the created behaviour, so
    /// clients receive its actual scale, health and indexes. It returns null on clients or when no
    /// prefab matches.
    /// </summary>
    public AI_NetworkBehaviour CreateAINetworkBehaviour(AI_NetworkBehaviourType behaviourType, Vector3 position, LandmarkEntitySpawner spawner = null)
    {
        if (Raft_Network.IsHost)
        {
            AI_NetworkBehaviour networkBehaviour = CreateAINetworkBehaviour(behaviourType, position, -1.0f, SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), spawner);
            if (networkBehaviour == null)
            {
                return null;
            }

            Message_CreateAINetworkBehaviour message = new Message_CreateAINetworkBehaviour(Messages.CreateAINetworkBehaviour, network.NetworkIDManager, ObjectIndex, position, networkBehaviour, spawner);

            if (network == null)
            {
                network = ComponentManager<Raft_Network>.Value;
            }
            network.RPC(message, Target.Other, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);

            return networkBehaviour;
        }

        return null;
    }

    /// <summary>
    /// Used when the client received a CreateAINetworkBehaviour packet, and when the host spawns one
    /// </summary>
    public AI_NetworkBehaviour CreateAINetworkBehaviour(AI_NetworkBehaviourType behaviourType, Vector3 position, float scaleSize, uint objectIndex, uint entityObjectIndex, LandmarkEntitySpawner spawner = null)
    {
        AI_NetworkBehaviour prefab = GetNetworkBehaviourPrefabFromType(behaviourType);
        if (prefab == null)
        {
            Debug.LogError("Could not find a networkbehaviour with type " + behaviourType + " in network entity list", gameObject);
            return null;
        }

        // Spawned with identity rotation; the spawner's rotation replaces it only when the spawner
        // asks for it.
        AI_NetworkBehaviour networkBehaviour = Instantiate(prefab, position, Quaternion.identity);

        if (spawner != null && spawner.setStartRotation)
        {
            networkBehaviour.transform.rotation = spawner.transform.rotation;
        }

        networkBehaviour.SetNetworkIndexes(objectIndex, entityObjectIndex);
        // A negative scaleSize picks a random value from localScaleInterval; zero or more is used
        // as given. For example, the host passes -1, while a client passes the scaledSize from the
        // message.
        networkBehaviour.Initialize(position, scaleSize < 0 ? networkBehaviour.localScaleInterval.GetRandomValue() : scaleSize);
        networkBehaviour.connectedSpawner = spawner;

        // Only on clients is the spawner's spawnedEntityBehaviour set here.
        if (!Raft_Network.IsHost && spawner != null)
        {
            spawner.spawnedEntityBehaviour = networkBehaviour;
        }

        if (networkBehaviour.connectedSpawner)
        {
            networkBehaviour.connectedSpawner.OnEntityConnectedToSpawner();
        }


        // Registration by the given indexes lets later messages addressed to these indexes reach
        // this behaviour and its entity.
        NetworkIDManager.AddNetworkIDTick(networkBehaviour);
        NetworkIDManager.AddNetworkID(networkBehaviour, typeof(AI_NetworkBehaviour));
        NetworkIDManager.AddNetworkID(networkBehaviour.networkEntity);

        return networkBehaviour;
    }

    void CheckSharkRespawnLateStarter()
    {
        // Runs 0.2 seconds after load completes, measured in scaled time.
        StartCoroutine(CheckSharkRespawnLate(0.2f));
    }
    IEnumerator CheckSharkRespawnLate(float delay)
    {
        yield return new WaitForSeconds(delay);
        CheckSharkRespawn();
    }
    void CheckSharkRespawn()
    {
        if (!spawnShark)
        {
            return;
        }

        // Scans the active scene objects. One shark is created only when none is found, so an
        // existing shark of any AI type deriving from the shark class prevents a respawn.
        AI_NetworkBehavior_Shark[] allSharks = FindObjectsOfType<AI_NetworkBehavior_Shark>();
        if (allSharks == null || allSharks.Length == 0)
        {
            CreateAINetworkBehaviour(AI_NetworkBehaviourType.Shark, GetSharkSpawnPosition());
        }
    }

    AI_NetworkBehaviour GetNetworkBehaviourPrefabFromType(AI_NetworkBehaviourType behaviourType)
    {
        // A null prefab array yields null, which the caller logs as a missing type.
        if (AINetworkBehaviourPrefabs == null)
        {
            return null;
        }

        for (int i = 0; i < AINetworkBehaviourPrefabs.Length; i++)
        {
            AI_NetworkBehaviour behaviour = AINetworkBehaviourPrefabs[i];
            if (behaviour == null)
            {
                Debug.LogError("AI_NetworkBehaviour is null in Network_Host_Entities prefab list");
            }
            else
            {
                if (behaviour.behaviourType == behaviourType)
                {
                    return behaviour;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Created from a unique landmark and unique spawner index
    /// </summary>
    LandmarkEntitySpawner GetSpawnerFromMessage(Message_CreateAINetworkBehaviour msg)
    {
        if(msg.uniqueLandmarkIndex < 0 || msg.uniqueSpawnerIndex < 0)
        {
            return null;
        }

        for(int i = 0; i < WorldManager.AllLandmarks.Count; i++)
        {
            Landmark landmark = WorldManager.AllLandmarks[i];
            if(landmark.uniqueLandmarkIndex == msg.uniqueLandmarkIndex)
            {
                for(int j =0; j < landmark.spawners.Length; j++)
                {
                    if(landmark.spawners[j].spawnerIndex == msg.uniqueSpawnerIndex)
                    {
                        return landmark.spawners[j];
                    }
                }
            }
        }
        return null;
    }

    public Vector3 GetSharkSpawnPosition()
    {
        // The centre is the raft's locked pivot, or the origin when no GameManager exists, lowered
        // 10 units. Two separate insideUnitCircle calls give the x and z offsets, each up to 10
        // units. For example, pivot (0,0,0), x 0.5 and y -0.3 give (5,-10,-3).
        return ((SingletonGeneric<GameManager>.Singleton != null) ? SingletonGeneric<GameManager>.Singleton.lockedPivot.position : Vector3.zero) + Vector3.down * 10f + new Vector3(Random.insideUnitCircle.x, 0f, Random.insideUnitCircle.y) * 10f;
    }

    /// <summary>
    /// Picks random points on a horizontal ring of radiusFromRaft around the raft at depth -30. It
    /// accepts the first point whose line to the raft avoids chunk points. The counter is checked
    /// before the line test, so with the default of 10 at most nine points are tested. On failure
    /// it returns false and leaves the last candidate in spawnPosition. It also returns false, with
    /// the origin, when no ChunkManager exists.
    /// </summary>
    public bool GetSpawnPositionDontCollideWithChunkPoint(ref Vector3 spawnPosition, float radiusFromRaft, int maxCheckIterations = 10)
    {
        ChunkManager chunkManager = ComponentManager<ChunkManager>.Value;
        spawnPosition = Vector3.zero;

        if (chunkManager != null)
        {
            Vector3 raftPostion = ((SingletonGeneric<GameManager>.Singleton != null) ? SingletonGeneric<GameManager>.Singleton.lockedPivot.position : Vector3.zero);

            int checkIterations = 0;
            do
            {
                spawnPosition = raftPostion + Random.insideUnitSphere.XZOnly().normalized * radiusFromRaft;
                spawnPosition.y = -30;

                checkIterations++;

                if (checkIterations >= maxCheckIterations)
                {
                    return false;
                }
            }
            while (chunkManager.DoesLineIntersectWithChunkPoints(spawnPosition, raftPostion));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Always 300 units from the raft at height 50. The ChunkManager is only checked for presence,
    /// and without one the result is false with the origin.
    /// </summary>
    public bool GetBirdpackSpawnPosition(ref Vector3 spawnPosition)
    {
        ChunkManager chunkManager = ComponentManager<ChunkManager>.Value;
        spawnPosition = Vector3.zero;

        if (chunkManager != null)
        {
            Vector3 raftPostion = ((SingletonGeneric<GameManager>.Singleton != null) ? SingletonGeneric<GameManager>.Singleton.lockedPivot.position : Vector3.zero);
            spawnPosition = raftPostion + Random.insideUnitSphere.XZOnly().normalized * 300;
            spawnPosition.y = 50;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Used when the host saves the game
    /// </summary>
    public override RGD Serialize_Save()
    {
        return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_NetworkEntities, this);
    }

    /// <summary>
    /// Used when the host must create network behaviour messages for send them to joiners
    /// </summary>
    public override void Serialize_CreateFromIDManager(List<Message_NetworkBehaviour> msgs)
    {
        // The host-entities message comes first, so the joiner has this component before the
        // seagull messages that target its ObjectIndex.
        msgs.Add(new Message_NetworkBehaviour_ID(Messages.CreateHostNetworkEntities, network.NetworkIDManager, ObjectIndex));

        Seagull[] seagullArray = FindObjectsOfType<Seagull>();
        // Every existing seagull is sent, so a joiner sees the current flock; the joiner's own cap
        // check still applies.
        foreach (Seagull seagull in seagullArray)
        {
            msgs.Add(new Message_Seagull_Create(Messages.Seagull_Create, network.NetworkIDManager, ObjectIndex, seagull));
        }
    }

    /// <summary>
    /// This is called when a packet arrives to the entity that uses this behaviour, returns true if the packet should be sent to sender
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Seagull_Create:
                Message_Seagull_Create seagullMessage = msg as Message_Seagull_Create;

                // The seagull cap and game-mode check still apply on the receiver.
                CreateSeagull(seagullMessage.Position, seagullMessage.seagullEntityObjectIndex, seagullMessage.seagullObjectIndex, seagullMessage.seagullBehaviourIndex);

                return false;

            case Messages.DamageEntity:      
                    Message_NetworkEntity_Damage damage = msg as Message_NetworkEntity_Damage;
                    // The damage applies only if the entity index resolves locally; a missing
                    // entity is dropped and not relayed.
                    Network_Entity networkEntity = NetworkIDManager.GetNetworkIDFromObjectIndex<Network_Entity>(damage.entityObjectIndex);
                    if (networkEntity != null)
                    {
                    SO_Buff buff = BuffManager.GetBuffFromIndex(damage.buffAssetIndex);
                    networkEntity.Damage(damage.damage, damage.HitPosition, damage.HitNormal, damage.damageInflictorEntityType, buff);
                        return true;
                    }
                    return false;

            case Messages.CreateAINetworkBehaviour:
                Message_CreateAINetworkBehaviour createAI = msg as Message_CreateAINetworkBehaviour;

                // Rebuilds the spawner link from the unique indexes, since object references
                // cannot cross the network.
                LandmarkEntitySpawner spawner = GetSpawnerFromMessage(createAI);

                AI_NetworkBehaviour behaviour = CreateAINetworkBehaviour(createAI.behaviourType, createAI.Position.Value, createAI.scaledSize, createAI.behaviourObjectIndex, createAI.behaviourEntityObjectIndex, spawner);
                if(behaviour != null)
                {
                    // Health is overwritten with the host's value at send time, so a creature
                    // already damaged on the host starts at the same health.
                    behaviour.networkEntity.stat_health.Value = createAI.entityHealth;
                }
                return false;
        }
        return false;
    }
}

/// <summary>
/// Carries everything a client needs to rebuild the host's creature with identical indexes, scale,
/// health and spawner link.
/// </summary>
[System.Serializable]
public class Message_CreateAINetworkBehaviour : Message_NetworkBehaviour_ID
{
    public AI_NetworkBehaviourType behaviourType;
    public SerializableVector3 Position;
    public uint behaviourObjectIndex;
    public uint behaviourEntityObjectIndex;
    public float entityHealth;

    //Used to recreate the connected spawner ref for the joiner from host
    //either both are -1, or neither
    public int uniqueSpawnerIndex;
    public int uniqueLandmarkIndex;
    public float scaledSize;

    public Message_CreateAINetworkBehaviour(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Vector3 position, 
        AI_NetworkBehaviour networkBehaviour, LandmarkEntitySpawner spawner = null) : base(type, behaviour, networkID_ObjectIndex)
    {
        // All values are read from the already created behaviour, so the host's random scale and
        // initial health are what clients receive.
        this.Position = new SerializableVector3(position);
        this.behaviourType = networkBehaviour.behaviourType;
        this.behaviourObjectIndex = networkBehaviour.ObjectIndex;
        this.behaviourEntityObjectIndex = networkBehaviour.networkEntity.ObjectIndex;
        this.entityHealth = networkBehaviour.networkEntity.stat_health.Value;
        this.scaledSize = networkBehaviour.scaledSize;

        if (spawner)
        {
            this.uniqueSpawnerIndex = (int)spawner.spawnerIndex;
            this.uniqueLandmarkIndex = (int)spawner.landmark.uniqueLandmarkIndex;
        }
        else
        {
            // -1 for both indexes tells GetSpawnerFromMessage that no spawner is attached.
            this.uniqueSpawnerIndex = this.uniqueLandmarkIndex = -1;
        }
    }
}
