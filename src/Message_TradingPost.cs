/*
 * Adds one integer to the base message. The trading post reads it as an item to buy, or on
 * reputation messages as a delta that the host replaces with the new total.
 */
using System;

[System.Serializable]
public class Message_TradingPost : Message_NetworkBehaviour_ID_SteamID
{
    /// <summary>
    /// Unique Item Index, or Reputation
    /// </summary>
    public int value = -1;

    public Message_TradingPost(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, ulong steamID, int value) : base(type, behaviour, networkID_ObjectIndex, steamID)
    {
        this.value = value;
    }
}
