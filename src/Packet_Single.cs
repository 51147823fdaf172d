/*
 * Packet that wraps one message; its EP2PSend type is kept as a byte and its PacketType is set to
 * Single.
 */
using System;
using Steamworks;

[Serializable]
public class Packet_Single : Packet
{

    //  SendType
    public byte e;
    public EP2PSend SendType{
        get
        {
            return (EP2PSend) e; 
        }
        set
        {
            e = (byte) value;
        }
    }

    public Message message;

    /// <summary>
    /// Leaves message null so it can be assigned after construction.
    /// </summary>
    public Packet_Single(EP2PSend sendType) 
    {
        SendType = sendType;
        PacketType = PacketType.Single;
    }

    public Packet_Single(EP2PSend sendType, Message message)
    {
        SendType = sendType;
        this.message = message;
        PacketType = PacketType.Single;
    }

}
