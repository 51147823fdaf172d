/*
 * A network message that adds one flag, whether an animal is captured, to the message type,
 * behaviour and object index that the base class handles.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_AnimalCaptured : Message_NetworkBehaviour_ID
{
    public bool isAnimalCaptured;

    public Message_AnimalCaptured(Messages p_messageType, MonoBehaviour_Network p_behaviour, uint networkID_ObjectIndex, bool p_isAnimalCaptured) : base(p_messageType, p_behaviour, networkID_ObjectIndex)
    {
        isAnimalCaptured = p_isAnimalCaptured;
    }
}
