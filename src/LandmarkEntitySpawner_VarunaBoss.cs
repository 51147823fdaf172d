/*
 * Adds a periodic check to the normal reset spawning. Every 15 seconds on the host, outside
 * loading, it checks for three conditions at once. These are: no entity is spawned, the garage
 * door event is at its max state, and the last pillar event is not. When all three hold, it
 * creates the entity. TryToSpawnEntity refuses once the last pillar is at max state or while an
 * entity is already held.
 */
using UnityEngine;

public class LandmarkEntitySpawner_VarunaBoss : LandmarkEntitySpawner
{
    public QuestEventBase questEventGarageDoor;
    public QuestEventBase questEventLastPillar;
    float timer;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each enable restarts the 15 second wait before the first check.
        timer = 15f; //delay so it doesn't spawn when the statemanager isnt set up
    }

    private void Update()
    {
        if(!Raft_Network.IsHost || SaveAndLoad.IsGameLoading)
        {
            return; 
        }

        if(timer>0)
        {
            timer -= Time.deltaTime;
            return; 
        }
        timer = 15f;

        // Only a null reference counts as missing, so a dead entity that is still referenced
        // blocks this respawn.
        if (spawnedEntityBehaviour == null && questEventGarageDoor.IsAtMaxStateIndex && !questEventLastPillar.IsAtMaxStateIndex)
        {
            CreateEntity(); 
            Debug.Log("Spawned Varuna Boss Shark as FIX"); 
        }

    }

    protected override void TryToSpawnEntity()
    {
        if(questEventLastPillar.IsAtMaxStateIndex || spawnedEntityBehaviour != null)
        {
            return;
        }
        base.TryToSpawnEntity();
    }
}
