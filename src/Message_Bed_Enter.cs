/*
 * A network message that carries the index of the bed object being entered, along with the base
 * message data.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Bed_Enter : Message_NetworkBehaviour
{
    public uint bedObjectIndex;

    public Message_Bed_Enter(Messages type, MonoBehaviour_Network behaviour, uint bedObjectIndex)
        : base(type, behaviour)
    {
        this.bedObjectIndex = bedObjectIndex;
    }
}
