/*
 * Snapshots the host's world events into RGD_WorldEvent records when built, skipping null entries.
 * On the client, it finds the local event of each record's type and has that event restore itself
 * from the record.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sent to a joining client: the world events of the host's world, restored by type on arrival.
/// </summary>
[Serializable]
public class Message_WorldEvent_Create : Message_NetworkBehaviour
{
	public RGD_WorldEvent[] worldEvents;

	public Message_WorldEvent_Create(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
	{
		List<RGD_WorldEvent> list = new List<RGD_WorldEvent>();
		if (WorldEventManager.worldEvents != null)
		{
			foreach (WorldEvent worldEvent in WorldEventManager.worldEvents)
			{
				if (worldEvent != null)
				{
					list.Add(new RGD_WorldEvent(worldEvent));
				}
			}
		}
		this.worldEvents = list.ToArray();
	}

	public void RestoreWorldEvents()
	{
		if (this.worldEvents == null)
		{
			return;
		}
		foreach (RGD_WorldEvent rgd in this.worldEvents)
		{
			if (rgd != null)
			{
				// Events are matched by type alone, so a record whose type has no local event is
				// skipped.
				WorldEvent worldEvent = WorldEventManager.GetWorldEventFromType(rgd.eventType);
				if (worldEvent != null)
				{
					worldEvent.RestoreWorldEvent(rgd);
				}
			}
		}
	}
}
