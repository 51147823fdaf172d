using System;
using Steamworks;

/// <summary>
/// Tank change sent to the network behaviour that owns the tank: Messages.Tank adds amount,
/// Messages.Tank_SetValue sets the tank to amount. tankID picks the tank when the owner has several.
/// </summary>
[Serializable]
public class Message_Tank : Message_NetworkBehaviour_ID_SteamID
{
	public int tankID;
	public float amount;

	public Message_Tank(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID, int tankID, float amount) : base(type, behaviour, networkID_ObjectIndex, steamID)
	{
		this.tankID = tankID;
		this.amount = amount;
	}
}
