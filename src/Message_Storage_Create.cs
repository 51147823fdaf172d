/*
 * Snapshots every registered storage that passes validation, with its inventory and open state; on
 * receipt it reopens storages saved as open and refills the matching local storages.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Message_Storage_Create : Message_NetworkBehaviour
{
	public Message_Storage_Create(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
	{
		// Reads the static StorageManager.allStorages registry; null entries and those failing
		// IsValidSerialization are left out.
		for (int i = 0; i < StorageManager.allStorages.Count; i++)
		{
			Storage_Small storage_Small = StorageManager.allStorages[i];
			if (!(storage_Small == null))
			{
				if (storage_Small.IsValidSerialization())
				{
					Inventory inventoryReference = storage_Small.GetInventoryReference();
					RGD_Storage item = new RGD_Storage(RGDType.Block_Storage, storage_Small, storage_Small.ObjectIndex, inventoryReference, storage_Small.IsOpen);
					this.rgdInventories.Add(item);
				}
			}
		}
	}

	public void RestoreStorages(Message_Storage_Create msgCreate, StorageManager storageManager)
	{
		if (this.rgdInventories == null)
		{
			return;
		}
		// Records are read from msgCreate; StorageManager.Deserialize passes this same message as
		// that argument.
		for (int i = 0; i < msgCreate.rgdInventories.Count; i++)
		{
			RGD_Storage rgd_Storage = msgCreate.rgdInventories[i];
			if (rgd_Storage != null)
			{
				Storage_Small storageByObjectIndex = storageManager.GetStorageByObjectIndex(rgd_Storage.storageObjectIndex);
				if (!(storageByObjectIndex == null))
				{
					// A storage saved as open is opened with no player before its slots are
					// restored.
					if (rgd_Storage.isOpen)
					{
						storageByObjectIndex.Open(null);
					}
					rgd_Storage.RestoreInventory(storageByObjectIndex.GetInventoryReference());
				}
			}
		}
	}

	/// <summary>
	/// Initialized at declaration so the constructor can add records directly.
	/// </summary>
	public List<RGD_Storage> rgdInventories = new List<RGD_Storage>();
}
