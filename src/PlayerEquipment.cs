/*
 * Keeps one player's wearable equipment pieces, found once among the child objects, and mirrors
 * equip and unequip actions across peers. Local Equip and UnEquip find the piece whose item
 * UniqueIndex matches, change it locally, then send its array index to other peers. Incoming
 * messages call the Network methods with that index. A create message carries every equipped index
 * so a receiving peer can replay them. Only indexes travel over the network, so each peer's child
 * order must match for an index to name the same piece.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;
using System.Linq;

public class PlayerEquipment : MonoBehaviour
{
	[SerializeField]
	private Network_Player playerNetwork;
	/// <summary>
	/// Filled once in Awake; a piece's position here is its identity in Message_Equipment and
	/// Message_Equipment_Create.
	/// </summary>
	private Equipment[] equipment;

	void Awake()
	{
		equipment = GetComponentsInChildren<Equipment>();
	}

	/// <summary>
	/// Each piece gets the player reference here; a piece equipped from the network before this
	/// runs is initialized in EquipItemNetwork instead.
	/// </summary>
	void Start()
	{
		foreach(Equipment equipment in equipment)
		{
			equipment.Initialize(playerNetwork);
		}
	}

	void Update()
	{
		// Remote copies only show equipment, so their per-frame logic is skipped.
		if(playerNetwork.IsLocalPlayer)
		{
			for (int i = 0; i < equipment.Length; i++)
			{
				if(equipment[i].Equipped)
					equipment[i].UpdateEquipment();
			}
		}
	}

	public void Equip(ItemInstance item, Slot_Equip slot)
	{
		int equipmentIndex = -1;
		Equipment equipment = GetEquipmentFromBaseItem(item.baseItem, ref equipmentIndex);
		if (equipment != null)
		{
			equipment.Equip(slot);
			// Pieces with sendNetworkInfo false change only on this machine.
			if (equipment.sendNetworkInfo)
			{
				Message_Equipment message = new Message_Equipment(Messages.Equipment_Equip, playerNetwork, playerNetwork.steamID, equipmentIndex);
				// The host sends straight to all other peers, while a client sends over P2P
				// instead.
				if (Raft_Network.IsHost)
				{
					playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
				else
				{
					playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
	}

	public void UnEquip(ItemInstance item)
	{
		int equipmentIndex = -1;
		Equipment equipment = GetEquipmentFromBaseItem(item.baseItem, ref equipmentIndex);
		if (equipment != null)
		{
			equipment.UnEquip();
			if (equipment.sendNetworkInfo)
			{
				Message_Equipment message = new Message_Equipment(Messages.Equipment_UnEquip, playerNetwork, playerNetwork.steamID, equipmentIndex);
				if (Raft_Network.IsHost)
				{
					playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
				else
				{
					playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
	}

	/// <summary>
	/// Applied for an incoming message: returns false for an out-of-range index, an empty entry or
	/// a piece already equipped, so duplicate or stale messages do nothing.
	/// </summary>
	public bool EquipItemNetwork(int equipmentIndex)
	{
		if (equipmentIndex < 0 || equipmentIndex >= equipment.Length)
		{
			return false;
		}
		Equipment eq_item = equipment[equipmentIndex];
		if (eq_item == null || eq_item.Equipped)
		{
			return false;
		}
		// A piece may not be initialized yet when a message arrives before Start.
		if (!eq_item.isInitialized)
		{
			eq_item.Initialize(playerNetwork);
		}
		eq_item.Equip(null);
		return true;
	}

	/// <summary>
	/// Returns false unless the index is in range and that piece is currently equipped.
	/// </summary>
	public bool UnEquipItemNetwork(int equipmentIndex)
	{
		if (equipmentIndex < 0 || equipmentIndex >= equipment.Length)
		{
			return false;
		}
		Equipment eq_item = equipment[equipmentIndex];
		if (eq_item == null || !eq_item.Equipped)
		{
			return false;
		}
		eq_item.UnEquip();
		return true;
	}

	/// <summary>
	/// Indexes come back in ascending array order; for example, pieces 0 and 3 equipped give [0,
	/// 3].
	/// </summary>
	public List<int> GetEquipedIndexes()
	{
		List<int> indexes = new List<int>();
		for (int i = 0; i < equipment.Length; i++)
		{
			if (equipment[i].Equipped)
			{
				indexes.Add(i);
			}
		}
		return indexes;
	}

	/// <summary>
	/// Replays the snapshot; bad or already-equipped indexes are skipped by EquipItemNetwork's
	/// checks.
	/// </summary>
	public void HandleCreateMessage(Message_Equipment_Create msg)
	{
		for (int i = 0; i < msg.equipedIndexes.Length; i++)
			EquipItemNetwork(msg.equipedIndexes[i]);
	}

	public bool HasBackpackEquipped()
	{
		foreach(Equipment eq_item in equipment)
		{
			if (eq_item.Equipped == true && eq_item.equipableItem.settings_equipment.EquipType == EquipSlotType.Backpack)
			{
				return true;
			}
		}

		return false;
	}

    public void SetAllEquipmentModelVisible(bool visible)
    {
		// The foreach casts each element to Equipment_Model. HazmatSuit calls this with false to
		// hide worn pieces under the suit and with true to restore them.
		foreach (Equipment_Model eq_item in equipment)
		{
			if (eq_item != null && eq_item.Equipped)
				eq_item.SetModelState(visible);
		}
	}

	/// <summary>
	/// Linear search by item UniqueIndex: the first match wins and index becomes its position. With
	/// no match, index is -1 and the result is null, which turns Equip and UnEquip into no-ops.
	/// </summary>
	private Equipment GetEquipmentFromBaseItem(Item_Base item, ref int index)
	{
		for (int i = 0; i < equipment.Length; i++)
		{
			if (equipment[i].equipableItem.UniqueIndex == item.UniqueIndex)
			{
				index = i;
				return equipment[i];
			}
		}
		index = -1;
		return null;
	}
}

[System.Serializable]
public class Message_Equipment_Create : Message_NetworkBehaviour
{
	public int[] equipedIndexes;

	public Message_Equipment_Create(Messages type, MonoBehaviour_Network behaviour, PlayerEquipment playerEquipment) : base(type, behaviour)
	{
		this.equipedIndexes = playerEquipment.GetEquipedIndexes().ToArray();
	}
}

[System.Serializable]
public class Message_Equipment : Message_NetworkBehaviour_SteamID
{
	public int equipmentIndex; //this is the index that the equipment has in the (player) equipment array

	public Message_Equipment(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, int equipmentIndex) : base(type, behaviour, steamID)
	{
		this.equipmentIndex = equipmentIndex;
	}
}
