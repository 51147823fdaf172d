/*
 * A close message that also carries the storage's slot contents, which receivers apply before
 * closing it.
 */
using System;

[Serializable]
public class Message_Storage_Close : Message_Storage
{
	public Message_Storage_Close(Messages type, MonoBehaviour_Network behaviour, Storage_Small storage) : base(type, behaviour, storage)
	{
		this.slots = storage.GetInventoryReference().GetRGDSlots();
	}

	public RGD_Slot[] slots;
}
