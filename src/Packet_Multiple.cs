/*
 * Packet that batches several messages; its EP2PSend type is kept as a byte and its PacketType is
 * set to Multiple.
 */
using System;
using Steamworks;

[Serializable]
public class Packet_Multiple : Packet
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

    /// <summary>
    /// Left null by the constructor and filled by the sender.
    /// </summary>
    public Message[] messages;

    public Packet_Multiple(EP2PSend sendType)
    {
        SendType = sendType;
        PacketType = PacketType.Multiple;
    }

}
