/*
 * Awake registers the manager in ComponentManager, loads every SO_WorldEvent asset from the
 * WorldEvents resource folder, builds the WorldEvent subclass that matches each asset's type and
 * keeps them in a static array. Update advances each event by the frame's delta time. The host
 * flips an event's isEnabled and broadcasts the change as an int message, and each receiving peer
 * applies the same flag. Start caches the network used for sending, so toggling needs Start to
 * have run.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates one WorldEvent for each SO_WorldEvent in Resources/WorldEvents and runs them every frame. The host
/// turns an event on or off for everyone (WorldEventToggle_On/Off carry the event type); the events are saved
/// with the world (SaveAndLoad) and sent to joining clients (Message_WorldEvent_Create).
/// </summary>
public class WorldEventManager : MonoBehaviour_ID_Network
{
	/// <summary>
	/// Static, so it is shared by every instance; Awake replaces it, and OnDestroy clears it only
	/// for the manager still registered.
	/// </summary>
	public static WorldEvent[] worldEvents;

	private Raft_Network network;

	private void Awake()
	{
		ComponentManager<WorldEventManager>.Value = this;
		List<WorldEvent> events = new List<WorldEvent>();
		foreach (SO_WorldEvent data in Resources.LoadAll<SO_WorldEvent>("WorldEvents"))
		{
			WorldEvent worldEvent = this.CreateWorldEvent(data);
			if (worldEvent != null)
			{
				events.Add(worldEvent);
			}
		}
		// Null assets and unknown types add no entry, so the array can hold fewer events than
		// there are assets.
		worldEvents = events.ToArray();
	}

	private void Start()
	{
		this.network = ComponentManager<Raft_Network>.Value;
	}

	private void Update()
	{
		if (worldEvents == null)
		{
			return;
		}
		for (int i = 0; i < worldEvents.Length; i++)
		{
			if (worldEvents[i] != null)
			{
				worldEvents[i].UpdateEvent(Time.deltaTime);
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Destroying a manager that a later one has replaced leaves the later manager's array in
		// place.
		if (ComponentManager<WorldEventManager>.Value == this)
		{
			worldEvents = null;
		}
	}

	private WorldEvent CreateWorldEvent(SO_WorldEvent data)
	{
		if (data == null)
		{
			return null;
		}
		switch (data.eventType)
		{
			case WorldEventType.Birds:
				return new WorldEvent_Birds(data, this);
			case WorldEventType.Dolphins:
				return new WorldEvent_Dolphins(data, this);
			case WorldEventType.Stingray:
				return new WorldEvent_Stingray(data, this);
			case WorldEventType.Turtle:
				return new WorldEvent_Turtle(data, this);
			case WorldEventType.Whale:
				return new WorldEvent_Whale(data, this);
			default:
				return null;
		}
	}

	public static WorldEvent GetWorldEventFromType(WorldEventType type)
	{
		if (worldEvents == null)
		{
			return null;
		}
		// Returns the first match, so with two assets of the same type only the first one in array
		// order is found or toggled.
		return Array.Find(worldEvents, (WorldEvent e) => e != null && e.eventData.eventType == type);
	}

	public void SetWorldEventEnabledNetworked(WorldEventType type, bool enabled)
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		WorldEvent worldEvent = GetWorldEventFromType(type);
		if (worldEvent == null)
		{
			return;
		}
		worldEvent.isEnabled = enabled;
		// The type travels as its int value and is cast back in Deserialize.
		Message_NetworkBehaviour_Int message = new Message_NetworkBehaviour_Int(enabled ? Messages.WorldEventToggle_On : Messages.WorldEventToggle_Off, this.network.NetworkIDManager, (int)type);
		this.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Message_NetworkBehaviour_Int toggleMessage = msg as Message_NetworkBehaviour_Int;
		if (toggleMessage != null && (msg.Type == Messages.WorldEventToggle_On || msg.Type == Messages.WorldEventToggle_Off))
		{
			WorldEvent worldEvent = GetWorldEventFromType((WorldEventType)toggleMessage.IntegerValue);
			if (worldEvent != null)
			{
				worldEvent.isEnabled = msg.Type == Messages.WorldEventToggle_On;
			}
			// True even when no event matches, so the message counts as handled and never reaches
			// the base class.
			return true;
		}
		return base.Deserialize(msg, remoteID);
	}
}
