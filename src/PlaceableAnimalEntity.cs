/*
 * A placed block that spawns tamed domestic animals and then removes itself. Start does nothing
 * unless OnFinishedPlacement has set isPlaced. On a placed block, the host spawns spawnCount
 * animals and the object is deactivated. The host also removes the block over the network one
 * second after placement.
 */
using UnityEngine;
using System.Collections;

public class PlaceableAnimalEntity : Block
{
    static Network_Host_Entities networkHostEntities;

    public AI_NetworkBehaviourType animalType;

    public int spawnCount = 1;

    bool isPlaced;

    protected override void Start()
    {
        if (!isPlaced) return;

        base.Start();

        networkHostEntities = ComponentManager<Network_Host_Entities>.Value;

        if (Raft_Network.IsHost)
        {
            SpawnEntityType();
        }

        gameObject.SetActiveSafe(false);
    }

    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();
        isPlaced = true;

        if (Raft_Network.IsHost)
        {
            StartCoroutine("RemoveBlock", 1f);
        }
    }

    public void SpawnEntityType()
    {
        Vector3 animalPosition = transform.position;

        for (int i = 0; i < spawnCount; i++)
        {
            // Each animal is raised 0.25 above the one before it. With spawnCount 3, they appear
            // at +0.25, +0.5 and +0.75.
            animalPosition.y += 0.25f;
            AI_NetworkBehaviour_Domestic tempAnimal = networkHostEntities.CreateAINetworkBehaviour(animalType, animalPosition, null) as AI_NetworkBehaviour_Domestic;
            tempAnimal.QuickTameLate();
        }
    }

    IEnumerator RemoveBlock(float delay)
    {
        yield return new WaitForSeconds(delay);
        BlockCreator.RemoveBlockNetwork(this, null, true);
    }
}
