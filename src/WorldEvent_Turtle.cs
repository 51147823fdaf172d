/// <summary>
/// Spawns a turtle at the latest valid water spawn point when the event data allows this peer's
/// role, host or client, and then always runs the base start.
/// </summary>
public class WorldEvent_Turtle : WorldEvent
{
	public WorldEvent_Turtle(SO_WorldEvent data, WorldEventManager handler) : base(data, handler)
	{
	}

	public override void StartEvent()
	{
		if (eventData.handledByClient && !Raft_Network.IsHost)
		{
			SpawnEntity(AI_NetworkBehaviourType.Turtle, Restriction_LineCollideWithChunkpoint.latestValidSpawnPoint);
		}
		else if (eventData.handledByServer && Raft_Network.IsHost)
		{
			SpawnEntity(AI_NetworkBehaviourType.Turtle, Restriction_LineCollideWithChunkpoint.latestValidSpawnPoint);
		}
		base.StartEvent();
	}
}
