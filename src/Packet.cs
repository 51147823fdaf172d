/*
 * Base network packet that stores its PacketType in the single byte t and casts it on get and set.
 */
using System;
using Steamworks;

[Serializable]
public class Packet
{

    public byte t;
    public PacketType PacketType{
        get
        {
            return (PacketType) t; 
        }
        set
        {
            t = (byte) value;
        }
    }

    public Packet() { }

}
