/*
 * Behaviour-addressed message that carries a network ID object index plus a Steam ID. The ID is
 * stored as a raw ulong and cast back to CSteamID when read.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_NetworkBehaviour_ID_SteamID : Message_NetworkBehaviour_ID
{

    /// <summary>
    /// Both constructors reduce their argument to the same ulong, since the CSteamID overload
    /// stores m_SteamID.
    /// </summary>
    [SerializeField]
    private ulong steamID;

    public CSteamID SteamID
    {
        get
        {
            return (CSteamID) steamID;
        }
    }

    public Message_NetworkBehaviour_ID_SteamID(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, ulong steamID) : base(type, behaviour, networkID_ObjectIndex)
    {
        this.steamID = steamID;
    }

    public Message_NetworkBehaviour_ID_SteamID(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID) : base(type, behaviour, networkID_ObjectIndex)
    {
        this.steamID = steamID.m_SteamID;
    }

}
