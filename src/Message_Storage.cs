/*
 * Identifies one storage by object index so receivers can find it through
 * StorageManager.GetStorageByObjectIndex.
 */
using System;

[Serializable]
public class Message_Storage : Message_NetworkBehaviour
{
	public Message_Storage(Messages type, MonoBehaviour_Network behaviour, Storage_Small storage) : base(type, behaviour)
	{
		this.storageObjectIndex = storage.ObjectIndex;
	}

	public uint storageObjectIndex;
}
