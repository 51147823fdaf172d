/*
 * Keeps the registry of networked behaviours keyed by behaviour index, hands out new indices, and
 * in each LateUpdate collects outgoing messages. The sorted dictionary serves lookups, the
 * parallel list is walked each frame, and registration and removal update both together. The host
 * turns killed behaviours into reliable remove messages; any peer turns dirty behaviours into
 * unreliable updates. The host broadcasts these and a client sends them to the host. Incoming
 * packets go through Deserialize, and on the host the messages that behaviours accept are relayed
 * to the other peers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

public class NetworkUpdateManager : MonoBehaviour, SceneEventInterface
{
	private void Start()
	{
		NetworkUpdateManager.network = ComponentManager<Raft_Network>.Value;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.World_Created)
		{
			// A new world starts with an empty registry and a counter of 0, so the first index
			// issued is 1.
			NetworkUpdateManager.NetworkedBehaviours.Clear();
			NetworkUpdateManager.NetworkedBehaviours2.Clear();
			NetworkUpdateManager.SetBehaviourIndex(0);
		}
	}

	private void LateUpdate()
	{
		List<Message> list = new List<Message>();
		List<Message> list2 = new List<Message>();
		for (int i = 0; i < NetworkUpdateManager.NetworkedBehaviours2.Count; i++)
		{
			MonoBehaviour_Network monoBehaviour_Network = NetworkUpdateManager.NetworkedBehaviours2[i];
			// Only the host unregisters killed behaviours here: it revives the behaviour, queues a
			// remove message, applies that message locally through the behaviour's own
			// Deserialize, and drops it from both collections.
			if (monoBehaviour_Network.IsKilled && Raft_Network.IsHost)
			{
				uint behaviourIndex = monoBehaviour_Network.BehaviourIndex;
				monoBehaviour_Network.Revive();
				Message_NetworkBehaviour message_NetworkBehaviour = new Message_NetworkBehaviour(Messages.RemoveNetworkBehaviour, monoBehaviour_Network);
				list.Add(message_NetworkBehaviour);
				monoBehaviour_Network.Deserialize(message_NetworkBehaviour, new CSteamID(0UL));
				NetworkUpdateManager.NetworkedBehaviours.Remove(behaviourIndex);
				NetworkUpdateManager.NetworkedBehaviours2.Remove(monoBehaviour_Network);
				// Steps back because removing from the list shifts the next behaviour into slot i.
				i--;
			}
			else if (monoBehaviour_Network.IsDirty)
			{
				// The behaviour's queued messages are copied out before Clean is called.
				monoBehaviour_Network.Serialize_Update();
				list2.AddRange(monoBehaviour_Network.MessagesStack);
				monoBehaviour_Network.Clean();
			}
		}
		if (list.Count > 0)
		{
			if (Raft_Network.IsHost)
			{
				NetworkUpdateManager.network.RPC(list, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				NetworkUpdateManager.network.SendP2P(NetworkUpdateManager.network.HostID, list, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		if (list2.Count > 0)
		{
			if (Raft_Network.IsHost)
			{
				NetworkUpdateManager.network.RPC(list2, Target.Other, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
				return;
			}
			NetworkUpdateManager.network.SendP2P(NetworkUpdateManager.network.HostID, list2, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
		}
	}

	public static void AddBehaviour(MonoBehaviour_Network behaviour)
	{
		if (behaviour == null)
		{
			return;
		}
		// A duplicate index is logged with both object names, and the new behaviour is not
		// registered.
		if (NetworkUpdateManager.NetworkedBehaviours.ContainsKey(behaviour.BehaviourIndex))
		{
			Debug.LogError("Key already present: " + behaviour.transform.name + " conflict with " + NetworkUpdateManager.NetworkedBehaviours[behaviour.BehaviourIndex].transform.name, behaviour);
			return;
		}
		NetworkUpdateManager.NetworkedBehaviours.Add(behaviour.BehaviourIndex, behaviour);
		NetworkUpdateManager.NetworkedBehaviours2.Add(behaviour);
	}

	public static void SetBehaviourDead(MonoBehaviour_Network behaviour)
	{
		if (NetworkUpdateManager.network == null)
		{
			NetworkUpdateManager.network = ComponentManager<Raft_Network>.Value;
		}
		if (Raft_Network.IsHost)
		{
			// On the host a registered behaviour is only marked killed, and LateUpdate later sends
			// the removal and unregisters it; an unregistered one is ignored. A client instead
			// sends the host a reliable remove request.
			if (NetworkUpdateManager.NetworkedBehaviours.ContainsKey(behaviour.BehaviourIndex))
			{
				NetworkUpdateManager.NetworkedBehaviours[behaviour.BehaviourIndex].Kill();
				return;
			}
		}
		else
		{
			NetworkUpdateManager.network.SendP2P(NetworkUpdateManager.network.HostID, new Message_NetworkBehaviour(Messages.RemoveNetworkBehaviour, behaviour), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public static void SetIndexForBehaviour(MonoBehaviour_Network behaviour)
	{
		// Takes the next counter value, so a counter at 41 gives this behaviour index 42.
		behaviour.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
		behaviour.BehaviourIndex = NetworkUpdateManager.GetUniqueBehaviourIndex();
	}

	public static void RemoveBehaviour(MonoBehaviour_Network behaviour)
	{
		if (NetworkUpdateManager.NetworkedBehaviours.ContainsKey(behaviour.BehaviourIndex))
		{
			NetworkUpdateManager.NetworkedBehaviours.Remove(behaviour.BehaviourIndex);
			NetworkUpdateManager.NetworkedBehaviours2.Remove(behaviour);
		}
	}

	public static void Deserialize(Packet_Multiple packet, CSteamID remoteID)
	{
		// Works on a copy so messages can be dropped while iterating; whatever remains is what the
		// host relays.
		List<Message> list = packet.messages.ToList<Message>();
		int num = 0;
		while (num < list.Count && num > -1)
		{
			Message message = list[num];
			if (message is Message_NetworkBehaviour)
			{
				Message_NetworkBehaviour message_NetworkBehaviour = message as Message_NetworkBehaviour;
				if (NetworkUpdateManager.NetworkedBehaviours.ContainsKey(message_NetworkBehaviour.BehaviourIndex))
				{
					MonoBehaviour_Network monoBehaviour_Network = NetworkUpdateManager.NetworkedBehaviours[message_NetworkBehaviour.BehaviourIndex];
					if (message_NetworkBehaviour.Type == Messages.RemoveNetworkBehaviour)
					{
						// A host that receives a removal marks the behaviour killed and drops the
						// message; the broadcast then comes from LateUpdate.
						if (Raft_Network.IsHost)
						{
							NetworkUpdateManager.SetBehaviourDead(monoBehaviour_Network);
							list.RemoveAt(num);
							num--;
						}
						else
						{
							monoBehaviour_Network.Revive();
							bool flag = monoBehaviour_Network.Deserialize(message_NetworkBehaviour, remoteID);
							NetworkUpdateManager.NetworkedBehaviours.Remove(monoBehaviour_Network.BehaviourIndex);
							NetworkUpdateManager.NetworkedBehaviours2.Remove(monoBehaviour_Network);
							if (Raft_Network.IsHost && !flag)
							{
								list.RemoveAt(num);
								num--;
							}
						}
					}
					else
					{
						bool flag2 = monoBehaviour_Network.Deserialize(message_NetworkBehaviour, remoteID);
						// On the host, a message whose Deserialize returns false is kept from the
						// relay.
						if (Raft_Network.IsHost && !flag2)
						{
							list.RemoveAt(num);
							num--;
						}
					}
				}
			}
			else
			{
				// Non-behaviour messages are dropped, while messages for unregistered indices stay
				// in the list and are relayed by the host.
				list.RemoveAt(num);
				num--;
			}
			num++;
		}
		// The host reuses the incoming packet, puts only the remaining messages in it, and sends
		// it to all other peers.
		if (NetworkUpdateManager.network != null && Raft_Network.IsHost && list.Count > 0)
		{
			packet.messages = list.ToArray();
			NetworkUpdateManager.network.RPC(packet, Target.Other, NetworkChannel.Channel_Game);
		}
	}

	public static MonoBehaviour_Network GetBehaviourFromIndex(uint behaviourIndex)
	{
		if (NetworkUpdateManager.NetworkedBehaviours.ContainsKey(behaviourIndex))
		{
			return NetworkUpdateManager.NetworkedBehaviours[behaviourIndex];
		}
		return null;
	}

	public static uint GetUniqueBehaviourIndex()
	{
		// Increments before returning, so GetCurrentBehaviourIndex reports the last index issued.
		NetworkUpdateManager.globalBehaviourIndex += 1U;
		return NetworkUpdateManager.globalBehaviourIndex;
	}

	public static uint GetCurrentBehaviourIndex()
	{
		return NetworkUpdateManager.globalBehaviourIndex;
	}

	public static void SetBehaviourIndex(int newIndex)
	{
		NetworkUpdateManager.globalBehaviourIndex = (uint)newIndex;
	}

	public static SortedDictionary<uint, MonoBehaviour_Network> NetworkedBehaviours = new SortedDictionary<uint, MonoBehaviour_Network>();

	/// <summary>
	/// Holds the same behaviours as NetworkedBehaviours in registration order; LateUpdate walks
	/// this list.
	/// </summary>
	private static List<MonoBehaviour_Network> NetworkedBehaviours2 = new List<MonoBehaviour_Network>();

	private static Raft_Network network;

	private static uint globalBehaviourIndex;
}
