/*
 * Network message for one throw, carrying its position, force and ammo item index. The constructor
 * leaves throwableIndex and throwablePickupObjectIndex at 0.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_ThrowableComponent_Throw : Message_NetworkBehaviour_ID
{
	public uint throwableIndex;

	public int ammoItemIndex;

	public uint throwablePickupObjectIndex = 0;

    public SerializableVector3 position;

	public SerializableVector3 force;

	public Message_ThrowableComponent_Throw(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Vector3 position, Vector3 force, int ammoItemIndex)
		: base(type, behaviour, networkID_ObjectIndex)
	{
		this.position = new SerializableVector3(position);
		this.force = new SerializableVector3(force);
		this.ammoItemIndex = ammoItemIndex;
	}
}
