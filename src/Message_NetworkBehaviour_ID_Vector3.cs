/*
 * Behaviour-addressed message that carries a network ID object index plus a Vector3, converted to
 * SerializableVector3 when the message is built.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_NetworkBehaviour_ID_Vector3 : Message_NetworkBehaviour_ID
{

    public SerializableVector3 Vector;

    public Message_NetworkBehaviour_ID_Vector3(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Vector3 value) : base(type, behaviour, networkID_ObjectIndex)
    {
        Vector = new SerializableVector3(value);
    }

}
