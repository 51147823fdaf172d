/*
 * A world event saved with the world: which kind it is (its event data's eventType), by which the
 * loader finds the event again (WorldEventManager.GetWorldEventFromType).
 */
using System;

[Serializable]
public class RGD_WorldEvent
{
	public WorldEventType eventType;

	public RGD_WorldEvent(WorldEvent worldEvent)
	{
		eventType = worldEvent.eventData.eventType;
	}
}
