/*
 * Network message setting the reinforced state of the block with the given object index, sent with
 * a player's Steam ID.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

[Serializable]
public class Message_BlockCreator_SetReinforced : Message_NetworkBehaviour_SteamID
{
	public bool fortifyValue;
	public uint blockObjectIndex;

	public Message_BlockCreator_SetReinforced(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, uint blockObjectIndex, bool fortifyValue) : base(type, behaviour, steamID)
	{
		this.fortifyValue = fortifyValue;
		this.blockObjectIndex = blockObjectIndex;
	}
}
