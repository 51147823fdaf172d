/*
 * Behaviour-addressed message, with no network ID, that carries a Steam ID.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_NetworkBehaviour_SteamID : Message_NetworkBehaviour
{

    /// <summary>
    /// Stored as a raw ulong whether a ulong or a CSteamID is passed in; the SteamID property casts
    /// it back.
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

    public Message_NetworkBehaviour_SteamID(Messages type, MonoBehaviour_Network behaviour, ulong steamID) : base(type, behaviour)
    {
        this.steamID = steamID;
    }

    public Message_NetworkBehaviour_SteamID(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID) : base(type, behaviour)
    {
        this.steamID = steamID.m_SteamID;
    }

}
