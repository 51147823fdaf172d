/*
 * Network message that carries a stone's world position, captured when the message is built, along
 * with the behaviour data passed to the base.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_StoneDrop_Update : Message_NetworkBehaviour
{
    public SerializableVector3 Position;

    public Message_StoneDrop_Update(Messages type, MonoBehaviour_Network behaviour, StoneDrop stoneDrop) : base(type, behaviour)
    {
        this.Position = new SerializableVector3(stoneDrop.transform.position);
    }
}
