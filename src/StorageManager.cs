/*
 * A per-player component that tracks which storage the local player has open and links the two
 * inventories both ways while it stays open. Opening and closing go over the network: the host
 * applies a close and broadcasts it, while a client sends its close, with the slot contents, to
 * the host. Deserialize applies open, close and full-state create messages. Every instance shares
 * a static list of all storages, which is cleared on scene unload and used to look storages up by
 * object index.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class StorageManager : MonoBehaviour_Network, SceneEventInterface
{
	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.Unload)
		{
			// Clears the static registry on unload so no entries carry into the next scene.
			StorageManager.allStorages.Clear();
		}
	}

	private void Start()
	{
		this.playerNetwork = base.GetComponentInParent<Network_Player>();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Closes an open storage on destroy, except while the game is quitting.
		if (this.currentStorage != null && !GameManager.IsQuittingGame)
		{
			this.CloseStorage(this.currentStorage);
		}
	}

	private void Update()
	{
		// Only the local player's instance reads input.
		if (!this.playerNetwork.IsLocalPlayer)
		{
			return;
		}
		if (this.currentStorage != null && this.currentStorage.IsOpen)
		{
			if (MyInput.GetButtonDown("SortStorage"))
			{
				Inventory inventoryReference = this.currentStorage.GetInventoryReference();
				if (inventoryReference != null)
				{
					inventoryReference.SortPlayerInventoryIntoStorage();
				}
			}
			// Auto-closes beyond maxDistanceToStorage or on death: the host closes locally and
			// broadcasts, while a client only sends the message, and its local close happens when
			// a StorageManager_Close reaches Deserialize.
			if (Vector3.Distance(this.playerNetwork.transform.position, this.currentStorage.transform.position) > this.maxDistanceToStorage || this.playerNetwork.Stats.IsDead)
			{
				Message_Storage_Close msg = new Message_Storage_Close(Messages.StorageManager_Close, this, this.currentStorage);
				if (Raft_Network.IsHost)
				{
					this.playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					this.CloseStorage(this.currentStorage);
					return;
				}
				this.playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				return;
			}
			else if (MyInput.GetButtonDown("Interact") && this.currentStorage.CanCloseWithUseButton || MyInput.GetButtonDown("Inventory") || MyInput.GetButtonDown("Cancel"))
			{
				Message_Storage_Close msg2 = new Message_Storage_Close(Messages.StorageManager_Close, this, this.currentStorage);
				if (Raft_Network.IsHost)
				{
					this.playerNetwork.Network.RPC(msg2, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					this.CloseStorage(this.currentStorage);
					return;
				}
				this.playerNetwork.SendP2P(msg2, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	public bool OpenStorage(Storage_Small storage)
	{
		if (storage == null)
		{
			return false;
		}
		// Refuses a storage that is already open, so a second opener gets false.
		if (storage.IsOpen)
		{
			return false;
		}
		if (this.playerNetwork == null)
		{
			this.playerNetwork = base.GetComponentInParent<Network_Player>();
		}
		// Only the local player records currentStorage and links the inventories; for remote
		// players only Open is called.
		if (this.playerNetwork.IsLocalPlayer)
		{
			this.currentStorage = storage;
			Inventory inventoryReference = storage.GetInventoryReference();
			this.playerNetwork.Inventory.secondInventory = inventoryReference;
			inventoryReference.secondInventory = this.playerNetwork.Inventory;
		}
		storage.Open(this.playerNetwork);
		return true;
	}

	public bool CloseStorage(Storage_Small storage)
	{
		if (!storage.IsOpen)
		{
			return false;
		}
		if (this.playerNetwork == null)
		{
			this.playerNetwork = base.GetComponentInParent<Network_Player>();
		}
		if (this.playerNetwork.IsLocalPlayer)
		{
			// Unlinks both inventories in one chained assignment.
			storage.GetInventoryReference().secondInventory = (this.playerNetwork.Inventory.secondInventory = null);
		}
		storage.Close(this.playerNetwork);
		// currentStorage is cleared only for the local player, because only the local player ever
		// sets it.
		if (this.playerNetwork.IsLocalPlayer)
		{
			this.currentStorage = null;
		}
		return true;
	}

	public bool CloseCurrentStorage()
	{
		// Unlike CloseStorage, this checks neither IsOpen nor whether the player is local.
		if (this.currentStorage != null && this.playerNetwork != null)
		{
			this.currentStorage.GetInventoryReference().secondInventory = (this.playerNetwork.Inventory.secondInventory = null);
			this.currentStorage.Close(this.playerNetwork);
			this.currentStorage = null;
			return true;
		}
		return false;
	}

	public Storage_Small GetStorageByObjectIndex(uint index)
	{
		// Returns the first storage with the index, or null.
		return StorageManager.allStorages.Find((Storage_Small s) => s.ObjectIndex == index);
	}

	public override void Serialize_Create()
	{
		base.AddMessage(new Message_Storage_Create(Messages.StorageManager_Create, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type == Messages.StorageManager_Create)
		{
			(msg as Message_Storage_Create).RestoreStorages(msg as Message_Storage_Create, this);
			return false;
		}
		if (type == Messages.StorageManager_Open)
		{
			Message_Storage message_Storage = msg as Message_Storage;
			if (this.GetStorageByObjectIndex(message_Storage.storageObjectIndex) != null)
			{
				// Returns OpenStorage's result, which is false if the storage is already open.
				return this.OpenStorage(this.GetStorageByObjectIndex(message_Storage.storageObjectIndex));
			}
			Debug.LogError("Could not open storage, storage with object index could not be found");
			return false;
		}
		else
		{
			if (type != Messages.StorageManager_Close)
			{
				// Other message types return false without reaching base.Deserialize.
				return false;
			}
			Message_Storage_Close message_Storage_Close = msg as Message_Storage_Close;
			Storage_Small storageByObjectIndex = this.GetStorageByObjectIndex(message_Storage_Close.storageObjectIndex);
			if (storageByObjectIndex != null)
			{
				// The sender's slots are applied before closing, so the storage ends up with the
				// sender's contents.
				storageByObjectIndex.GetInventoryReference().SetSlotsFromRGD(message_Storage_Close.slots);
				return this.CloseStorage(storageByObjectIndex);
			}
			Debug.LogError("Could not close storage, storage with object index could not be found");
			return false;
		}
	}

	public float maxDistanceToStorage = 5f;

	/// <summary>
	/// Static registry shared by every StorageManager and read by Message_Storage_Create.
	/// </summary>
	public static List<Storage_Small> allStorages = new List<Storage_Small>();

	private Network_Player playerNetwork;

	public Storage_Small currentStorage;
}
