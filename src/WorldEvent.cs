using UnityEngine;

/// <summary>
/// A world event at run time: counts down to its next occurrence while it is enabled and this peer handles it
/// (eventData.handledByServer on the host, handledByClient on a client), then starts if its restrictions pass.
/// Subclasses spawn their creature in StartEvent and call the base, which sets the next occurrence.
/// </summary>
public class WorldEvent
{
	public SO_WorldEvent eventData;
	public bool isEnabled;

	protected WorldEventManager handler;
	private float timeUntilNextEvent;

	public WorldEvent(SO_WorldEvent data, WorldEventManager handler)
	{
		this.eventData = data;
		this.handler = handler;
		this.isEnabled = data.enabledByDefault;
		this.ResetTimer();
	}

	public bool IsHandledByThisPeer => Raft_Network.IsHost ? this.eventData.handledByServer : this.eventData.handledByClient;

	public void UpdateEvent(float deltaTime)
	{
		if (!this.isEnabled || !this.IsHandledByThisPeer)
		{
			return;
		}
		this.timeUntilNextEvent -= deltaTime;
		if (this.timeUntilNextEvent > 0f)
		{
			return;
		}
		if (this.CanStart())
		{
			this.StartEvent();
		}
		else
		{
			this.ResetTimer();
		}
	}

	public bool CanStart()
	{
		if (this.eventData.restrictions != null)
		{
			foreach (Restriction_LineCollideWithChunkpoint restriction in this.eventData.restrictions)
			{
				if (restriction != null && !restriction.IsValid())
				{
					return false;
				}
			}
		}
		return true;
	}

	public virtual void StartEvent()
	{
		this.ResetTimer();
	}

	// A loaded or joined world counts down afresh, so restored events do not all start at once.
	public virtual void RestoreWorldEvent(RGD_WorldEvent rgd)
	{
		this.ResetTimer();
	}

	// The host spawns a networked entity for everyone; a client spawns one for itself only (object index 0,
	// which no message addresses).
	protected AI_NetworkBehaviour SpawnEntity(AI_NetworkBehaviourType type, Vector3 position)
	{
		Network_Host_Entities hostEntities = ComponentManager<Network_Host_Entities>.Value;
		if (hostEntities == null)
		{
			return null;
		}
		if (Raft_Network.IsHost)
		{
			return hostEntities.CreateAINetworkBehaviour(type, position, null);
		}
		return hostEntities.CreateAINetworkBehaviour(type, position, -1f, 0U, 0U, null);
	}

	private void ResetTimer()
	{
		this.timeUntilNextEvent = this.eventData.timeBetweenEvents.GetRandomValue();
	}
}
