/// <summary>
/// Spawns a whale at the latest valid water spawn point when the event's client or host flag
/// matches this peer, and always calls the base start afterwards.
/// </summary>
public class WorldEvent_Whale : WorldEvent
{
	public WorldEvent_Whale(SO_WorldEvent data, WorldEventManager handler) : base(data, handler)
	{
	}

	public override void StartEvent()
	{
		if (eventData.handledByClient && !Raft_Network.IsHost)
		{
			SpawnEntity(AI_NetworkBehaviourType.Whale, Restriction_LineCollideWithChunkpoint.latestValidSpawnPoint);
		}
		else if (eventData.handledByServer && Raft_Network.IsHost)
		{
			SpawnEntity(AI_NetworkBehaviourType.Whale, Restriction_LineCollideWithChunkpoint.latestValidSpawnPoint);
		}
		base.StartEvent();
	}
}
