using UnityEngine;

/// <summary>
/// The data of one world event (loaded from Resources/WorldEvents): its kind, which peers run it (the host,
/// the clients, or both), whether it is on in a new world, how long between two occurrences, and the
/// restrictions that must pass before it starts.
/// </summary>
public class SO_WorldEvent : ScriptableObject
{
	public WorldEventType eventType;
	public bool handledByServer = true;
	public bool handledByClient;
	public bool enabledByDefault = true;
	public Interval_Float timeBetweenEvents = new Interval_Float(120f, 300f);
	public Restriction_LineCollideWithChunkpoint[] restrictions = new Restriction_LineCollideWithChunkpoint[0];
}
