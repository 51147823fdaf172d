/*
 * Spawns a bird pack when the event data enables this peer's role (client or host), placed 600
 * units out from the locked pivot in a random direction and fixed at 100 high.
 */
using UnityEngine;

public class WorldEvent_Birds : WorldEvent
{
	public WorldEvent_Birds(SO_WorldEvent data, WorldEventManager handler) : base(data, handler)
	{
	}

	public override void StartEvent()
	{
		if (eventData.handledByClient && !Raft_Network.IsHost)
		{
			SpawnEntity(AI_NetworkBehaviourType.BirdPack, GetBirdpackSpawnPosition());
		}
		else if (eventData.handledByServer && Raft_Network.IsHost)
		{
			SpawnEntity(AI_NetworkBehaviourType.BirdPack, GetBirdpackSpawnPosition());
		}
		base.StartEvent();
	}

	public Vector3 GetBirdpackSpawnPosition()
	{
		// The locked pivot is the centre when a GameManager singleton exists; otherwise the world
		// origin is used.
		Vector3 vector = ((SingletonGeneric<GameManager>.Singleton != null) ? SingletonGeneric<GameManager>.Singleton.lockedPivot.position : Vector3.zero) + UnityEngine.Random.insideUnitSphere.XZOnly().normalized * 600f;
		vector.y = 100f;
		return vector;
	}
}
