/*
 * Network message for one hold-to-collect tick, naming the collecting player and the channeled
 * object.
 */
using System;
using Steamworks;

[Serializable]
public class Message_PickupChannel : Message_NetworkBehaviour_ID_SteamID
{
	/// <summary>
	/// The base takes the object index before the Steam ID, the reverse of this constructor's
	/// order.
	/// </summary>
	public Message_PickupChannel(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, uint networkID_ObjectIndex)
		: base(type, behaviour, networkID_ObjectIndex, steamID)
	{
	}
}
