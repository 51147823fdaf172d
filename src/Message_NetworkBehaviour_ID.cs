/*
 * Adds a third index, n, to a behaviour-addressed message and fills it with the network ID object
 * index passed in. Subclasses add one payload value on top.
 */
using Steamworks;
using System;

[Serializable]
public class Message_NetworkBehaviour_ID : Message_NetworkBehaviour
{

    public uint n;
    public uint NetworkID_ObjectIndex
    {
        get
        {
            return n;
        }
        set
        {
            n = value;
        }
    }

    public Message_NetworkBehaviour_ID(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex) : base(type, behaviour)
    {
        NetworkID_ObjectIndex = networkID_ObjectIndex;
    }

}
