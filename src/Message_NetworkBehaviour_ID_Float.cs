/*
 * Behaviour-addressed message that carries a network ID object index plus a single float payload.
 */
using Steamworks;
using System;

[Serializable]
public class Message_NetworkBehaviour_ID_Float : Message_NetworkBehaviour_ID
{

    public float floatValue;

    public Message_NetworkBehaviour_ID_Float(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, float floatValue) : base(type, behaviour, networkID_ObjectIndex)
    {
        this.floatValue = floatValue;
    }

}
