/*
 * Carries a slot drop request or broadcast: the base player-and-object message plus the
 * ObjectOfInterestType of the slot the object goes into.
 */
using Steamworks;

[System.Serializable]
public class Message_StopCarryObjectInterest : Message_NetworkBehaviour_ID_SteamID
{
	public ObjectOfInterestType interestType;

	public Message_StopCarryObjectInterest(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID, ObjectOfInterestType interestType)
		: base(type, behaviour, networkID_ObjectIndex, steamID)
	{
		this.interestType = interestType;
	}
}
