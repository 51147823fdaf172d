/*
 * Hands out carryable objects from a container, with the host owning both the object indices and
 * the spawn limit. A client's Interact sends Container_SpawnObject with index 0 to the host. The
 * host checks CanSpawn, writes a fresh index into the message and spawns the object through
 * SpawnObjectLocal. spawnedItems tracks the objects that are still out, and each one removes
 * itself when destroyed, which frees a slot under maxSpawnedItems. DestroyAllItems empties the
 * container and, on the host, tells the other peers to do the same.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// A landmark container that hands out carryable objects: Interact takes one out (the host gives
/// it an object index and spawns it everywhere, Container_SpawnObject) up to maxSpawnedItems at a
/// time. A landmark reset destroys the handed-out objects (Container_DestroyObject).
/// </summary>
public class Container : MonoBehaviour_ID_Network, IRaycastable
{
	[SerializeField]
	private CarryNetworked itemPrefab;
	[SerializeField]
	private Transform spawnPoint;
	/// <summary>
	/// The cap is read through CanSpawn, both for the prompt and for the host's check.
	/// </summary>
	[SerializeField]
	private int maxSpawnedItems = 1;
	[SerializeField]
	private string localizationTerm = "Game/TakeOut";

	[HideInInspector]
	public List<CarryNetworked> spawnedItems = new List<CarryNetworked>();

	private bool showingText;

	/// <summary> Spawns one object with the given object index; the given player starts carrying it. </summary>
	public CarryNetworked SpawnObjectLocal(Network_Player player, uint objectIndex)
	{
		Transform at = spawnPoint != null ? spawnPoint : transform;
		// Parented to the container so the object starts out moving with it.
		CarryNetworked item = UnityEngine.Object.Instantiate(itemPrefab, at.position, at.rotation, transform);
		item.Initialize(objectIndex, transform);
		spawnedItems.Add(item);
		// Self-removal frees the slot once the object is destroyed by any path.
		item.OnDestroyed += () => spawnedItems.Remove(item);
		// With no player, for example when the sender's ID is not found, the object is just placed
		// at the spawn point.
		if (player != null)
		{
			item.StartCarry(player);
		}
		return item;
	}

	public void DestroyAllItems()
	{
		// Loops over a copy so that changes to spawnedItems during the loop cannot break the
		// enumeration.
		foreach (CarryNetworked item in spawnedItems.ToArray())
		{
			if (item != null)
			{
				item.OnPreDestroy();
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		// Destroy takes effect later in the frame, so clearing the list here makes CanSpawn true
		// right away.
		spawnedItems.Clear();
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		// Only the host sends the destroy message, so clients running this on receipt do not echo
		// it back.
		if (Raft_Network.IsHost && network != null)
		{
			network.RPC(new Message_NetworkBehaviour_ID(Messages.Container_DestroyObject, network.NetworkIDManager, ObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	private bool CanSpawn => spawnedItems.Count < maxSpawnedItems;

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		switch (msg.Type)
		{
			case Messages.Container_SpawnObject:
				Message_Container spawnMessage = msg as Message_Container;
				if (Raft_Network.IsHost)
				{
					// The host enforces the cap, because the requesting client checked only its
					// own count.
					if (!CanSpawn)
					{
						return false;
					}
					// Replaces the client's 0 with an index from the host, so that every peer uses
					// the host's value.
					spawnMessage.itemObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
				}
				SpawnObjectLocal(network.GetPlayerFromID(spawnMessage.SteamID), spawnMessage.itemObjectIndex);
				return true;
			case Messages.Container_DestroyObject:
				// The host ignores this message because it already destroyed its objects when it
				// sent it.
				if (!Raft_Network.IsHost)
				{
					DestroyAllItems();
				}
				return false;
		}
		return base.Deserialize(msg, remoteID);
	}

	void IRaycastable.OnIsRayed()
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		DisplayTextManager displayText = ComponentManager<DisplayTextManager>.Value;
		if (localPlayer == null || displayText == null || !CanSpawn || CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy)
		{
			HideText();
			return;
		}
		// The prompt text comes from the configurable localization term.
		displayText.ShowText(Helper.GetTerm(localizationTerm, false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		showingText = true;
		if (MyInput.GetButtonDown("Interact"))
		{
			HideText();
			Message_Container message = new Message_Container(Messages.Container_SpawnObject, localPlayer.Network.NetworkIDManager, ObjectIndex, localPlayer.steamID, 0);
			if (Raft_Network.IsHost)
			{
				// The host picks the index, spawns the object, then sends the message with that
				// index to the others.
				message.itemObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
				SpawnObjectLocal(localPlayer, message.itemObjectIndex);
				localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				// The client spawns nothing here and leaves both the index and the limit to the
				// host.
				localPlayer.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	void IRaycastable.OnRayEnter()
	{
	}

	void IRaycastable.OnRayExit()
	{
		HideText();
	}

	private void HideText()
	{
		if (showingText && ComponentManager<DisplayTextManager>.Value != null)
		{
			ComponentManager<DisplayTextManager>.Value.HideDisplayTexts();
		}
		showingText = false;
	}
}

[Serializable]
public class Message_Container : Message_NetworkBehaviour_ID_SteamID
{
	/// <summary>
	/// This is 0 when sent by a client until the host fills it in.
	/// </summary>
	public uint itemObjectIndex;

	public Message_Container(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID, uint itemObjectIndex) : base(type, behaviour, networkID_ObjectIndex, steamID)
	{
		this.itemObjectIndex = itemObjectIndex;
	}
}
