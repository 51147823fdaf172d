/*
 * Snapshots world settings when constructed: the world GUID as a string, GameManager's
 * friendly-fire flag and the trading post's reputation.
 */
using System;

[Serializable]
public class Message_WorldInfo : Message
{
   
    public string worldGuid;

    public bool friendlyFire;

    public int traderReputation;

    public Message_WorldInfo(Messages type, Guid guid) : base(type)
    {
        worldGuid = guid.ToString();

        friendlyFire = GameManager.FriendlyFire;

        TradingPostUI tradingUI = ComponentManager<TradingPostUI>.Value;
        // If no TradingPostUI is registered, traderReputation keeps its default of 0.
        if (tradingUI != null)
        {
            traderReputation = tradingUI.CurrentReputation;
        }
    }

}
