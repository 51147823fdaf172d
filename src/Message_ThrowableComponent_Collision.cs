/*
 * Network message reporting that a throwable hit something. It names the throwable and the hit
 * entity, gives the parent type, and carries the hit position and normal, which the constructor
 * wraps in SerializableVector3.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_ThrowableComponent_Collision : Message_NetworkBehaviour_ID
{
	public uint throwableIndex;

	public int hitEntityIndex;

	public ParentType parentType;

	public SerializableVector3 position;

	public SerializableVector3 normal;

	public Message_ThrowableComponent_Collision(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, uint throwableIndex, Vector3 position, Vector3 normal, ParentType parentType, int hitEntityIndex)
		: base(type, behaviour, networkID_ObjectIndex)
	{
		this.throwableIndex = throwableIndex;
		this.position = new SerializableVector3(position);
		this.normal = new SerializableVector3(normal);
		this.parentType = parentType;
		this.hitEntityIndex = hitEntityIndex;
	}
}
