/*
 * On the host, a collider tagged Player that has a Network_Player on the same object triggers
 * CreateEntity. Entries are ignored while spawnedEntityBehaviour is set, even if that entity is
 * dead.
 */
using UnityEngine;

public class LandmarkEntitySpawner_Trigger : LandmarkEntitySpawner
{
    private void OnTriggerEnter(Collider other)
    {
        if(!Raft_Network.IsHost || spawnedEntityBehaviour != null)
        {
            return; 
        }

        if(other.CompareTag("Player") && other.GetComponent<Network_Player>() != null)
        {
            CreateEntity(); 
        }
    }
}
