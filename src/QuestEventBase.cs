using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// A quest object with a state index that every successful interaction moves one step on.
/// The host decides each interaction and sends it to everyone; the index is saved and sent to
/// joining players through RGD_LandmarkItem_QuestEvent.
/// </summary>
public partial class QuestEventBase : MonoBehaviour_ID_Network
{
	/// <summary> (stateIndex, atStart, player, success) </summary>
	public event Action<int, bool, Network_Player, bool> OnInteract;

	public event Action<int, bool, Network_Player, bool> OnInteractFail;

	public List<InteractRequirementItem> interactRequirement = new List<InteractRequirementItem>();

	[SerializeField]
	protected int currentObjectStateIndex;

	[SerializeField]
	private int maxObjectStateIndex = 1;

	[SerializeField]
	[Tooltip("After the last state the next interaction goes back to state 0.")]
	private bool loopObjectStateIndex;

	private Raft_Network network;

	protected Raft_Network Network
	{
		get
		{
			if (network == null)
			{
				network = ComponentManager<Raft_Network>.Value;
			}
			return network;
		}
	}

	public int CurrentObjectStateIndex
	{
		get
		{
			return currentObjectStateIndex;
		}
	}

	public bool IsAtMaxStateIndex
	{
		get
		{
			return currentObjectStateIndex >= maxObjectStateIndex;
		}
	}

	public bool CanStillBeInteractedWith
	{
		get
		{
			return loopObjectStateIndex || !IsAtMaxStateIndex;
		}
	}

	protected virtual void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
	}

	public virtual bool CanPlayerInteract(Network_Player player, bool overwriteInventoryValidation = false)
	{
		return CanStillBeInteractedWith && HasInteractRequirement(player, overwriteInventoryValidation);
	}

	/// <summary>
	/// Quest items are counted for everyone alike; inventory items only in the player's own
	/// inventory, so the host skips them for other players (overwriteInventoryValidation).
	/// </summary>
	public virtual bool HasInteractRequirement(Network_Player player, bool overwriteInventoryValidation = false)
	{
		foreach (InteractRequirementItem requirement in interactRequirement)
		{
			if (requirement == null)
			{
				continue;
			}
			if (requirement.IsQuestItem)
			{
				if (!QuestItemManager.HasQuestItem(requirement.questItem.questItemType, requirement.amount))
				{
					return false;
				}
			}
			else if (requirement.inventoryItem != null && !overwriteInventoryValidation)
			{
				if (player == null || player.Inventory.GetItemCount(requirement.inventoryItem) < requirement.amount)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Quest items are taken on the host and the new counts sent out; inventory items are taken by
	/// the interacting player's own peer.
	/// </summary>
	protected virtual void ConsumeRequiredItems(Network_Player player)
	{
		bool questItemsModified = false;
		foreach (InteractRequirementItem requirement in interactRequirement)
		{
			if (requirement == null)
			{
				continue;
			}
			if (requirement.IsQuestItem)
			{
				if (Raft_Network.IsHost)
				{
					QuestItemManager.AddQuestItem(requirement.questItem.questItemType, -requirement.amount, false);
					questItemsModified = true;
				}
			}
			else if (requirement.inventoryItem != null && player != null && player.IsLocalPlayer)
			{
				player.Inventory.RemoveItem(requirement.inventoryItem.UniqueName, requirement.amount);
			}
		}
		if (questItemsModified)
		{
			QuestItemManager questItemManager = ComponentManager<QuestItemManager>.Value;
			if (questItemManager != null)
			{
				questItemManager.SendModifiedQuestItemsMessage();
			}
		}
	}

	/// <summary>
	/// Runs an interaction decided by the host, on every peer.
	/// </summary>
	public virtual void Interact(Network_Player player, bool successFull)
	{
		if (successFull)
		{
			ConsumeRequiredItems(player);
			currentObjectStateIndex = GetNextObjectStateIndex();
			SendOnInteractEvent(player, false);
		}
		else if (OnInteractFail != null)
		{
			OnInteractFail(currentObjectStateIndex, false, player, false);
		}
	}

	/// <summary>
	/// Asks for an interaction. With sendFullInputData the caller's interaction counts as valid as
	/// sent and no requirement is checked (forced by the game, e.g. a solved keypad).
	/// </summary>
	public void SendOnInteractNetwork(Network_Player player = null, bool sendFullInputData = false)
	{
		if (!CanStillBeInteractedWith)
		{
			return;
		}

		bool success = sendFullInputData || CanPlayerInteract(player);
		Message_QuestEventInteract message = new Message_QuestEventInteract(Network.NetworkIDManager, ObjectIndex, player, success, sendFullInputData);
		if (Raft_Network.IsHost)
		{
			Interact(player, success);
			Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			Network.SendP2P(Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	/// <summary>
	/// Raises OnInteract with the current state, e.g. so components show the state at load.
	/// </summary>
	public void SendOnInteractEvent(Network_Player player, bool atStart)
	{
		if (OnInteract != null)
		{
			OnInteract(currentObjectStateIndex, atStart, player, true);
		}
	}

	public void SetNewObjectStateIndex(int newObjectStateIndex)
	{
		currentObjectStateIndex = newObjectStateIndex;
		SendOnInteractEvent(null, false);
	}

	public void RestoreObjectStateIndex(int objectStateIndex)
	{
		currentObjectStateIndex = objectStateIndex;
		SendOnInteractEvent(null, true);
	}

	public virtual void ResetFromCheat()
	{
		currentObjectStateIndex = 0;
		SendOnInteractEvent(null, true);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (msg.Type == Messages.QuestEventInteract)
		{
			Message_QuestEventInteract interactMessage = msg as Message_QuestEventInteract;
			Network_Player player = Network.GetPlayerFromID(interactMessage.SteamID);
			if (Raft_Network.IsHost)
			{
				if (!CanStillBeInteractedWith)
				{
					return false;
				}
				// The sender checked its own inventory; the host checks the state and quest items.
				if (!interactMessage.sendFullInputData)
				{
					interactMessage.success = interactMessage.success && CanPlayerInteract(player, true);
				}
			}
			Interact(player, interactMessage.success);
			return true;
		}
		return base.Deserialize(msg, remoteID);
	}

	private int GetNextObjectStateIndex()
	{
		if (currentObjectStateIndex < maxObjectStateIndex)
		{
			return currentObjectStateIndex + 1;
		}
		return loopObjectStateIndex ? 0 : maxObjectStateIndex;
	}

	[Serializable]
	public class Message_QuestEventInteract : Message_NetworkBehaviour_ID_SteamID
	{
		public bool success;

		public bool sendFullInputData;

		public Message_QuestEventInteract(MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Network_Player interactingPlayer, bool success, bool sendFullInputData)
		: base(Messages.QuestEventInteract, behaviour, networkID_ObjectIndex, interactingPlayer == null ? 0 : interactingPlayer.steamID.m_SteamID)
		{
			this.success = success;
			this.sendFullInputData = sendFullInputData;
		}
	}
}
