/*
 * On the host, while there is no living entity, it counts down and tries to spawn every
 * trySpawnInterval seconds. An attempt is skipped while a player overlaps spawnZone.
 */
using UnityEngine;

public class LandmarkEntitySpawner_Repeating : LandmarkEntitySpawner
{
    [SerializeField, Min(1)] private float trySpawnInterval = 10;
    [SerializeField] private GizmoBox spawnZone; 

    private float spawnTimer;

    private static Raft_Network network;

    public override void AwakeCall()
    {
        base.AwakeCall();
        if (Raft_Network.IsHost)
        {
            // The first attempt comes after 1 to trySpawnInterval seconds, for example 1 to 10
            // seconds with the default, which staggers spawners that awake together.
            spawnTimer = Random.Range(1f, trySpawnInterval);
        }
    }

    protected override void Start()
    {
        base.Start();
        if (Raft_Network.IsHost && network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }
    }

    protected virtual void Update()
    {
        if(!Raft_Network.IsHost)
        {
            return; 
        }
        if (!HasSpawnedEntity())
        {
            spawnTimer -= Time.deltaTime;
            if (spawnTimer <= 0)
            {
                // The timer resets before the attempt, so a blocked attempt also waits a full
                // interval before the next try.
                spawnTimer = trySpawnInterval;
                TryToSpawnEntity();
            }
        }
    }

    protected override void TryToSpawnEntity() 
    {
        if(HasSpawnedEntity())
        {
            return; 
        }

        if (spawnZone != null)
        {
            // A player overlapping the spawn zone blocks this attempt; trigger colliders are
            // ignored in the test.
            if (spawnZone.IsColliding(false, LayerMasks.MASK_Players, 1, QueryTriggerInteraction.Ignore))
            {
                return;
            }
        }

        base.TryToSpawnEntity();
    }
}
