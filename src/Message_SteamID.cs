/*
 * Base for messages about one player; it stores the Steam ID as a ulong and GetCSteamID casts it
 * back.
 */
using Steamworks;
using System;

[Serializable]
public class Message_SteamID : Message
{

    public ulong id;

    public Message_SteamID(Messages type, CSteamID id)
    {
        Type = type;
        this.id = id.m_SteamID;
    }

    public CSteamID GetCSteamID()
    {
        return (CSteamID)id;
    }

}
