using Steamworks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trader menu. Reputation is one value for the whole world; each tier of goods unlocks at its
/// reputation limit. Purchases and sales go through the host as TradingPost messages.
/// </summary>
public class TradingPostUI : MonoBehaviour
{
	[SerializeField]
	private Text reputationText;

	[SerializeField]
	[Tooltip("One per TradingPost.Tier, in order.")]
	private TierUnlock[] tierUnlocks = new TierUnlock[0];

	private TradingPost currentTradingPost;

	private int currentReputation;

	public int CurrentReputation
	{
		get
		{
			return currentReputation;
		}
		set
		{
			currentReputation = value;
			RefreshUI();
		}
	}

	private void Awake()
	{
		ComponentManager<TradingPostUI>.Value = this;
	}

	public void Open(TradingPost tradingPost)
	{
		currentTradingPost = tradingPost;
		RefreshUI();
	}

	public void RefreshUI()
	{
		if (reputationText != null)
		{
			reputationText.text = currentReputation.ToString();
		}
		foreach (TierUnlock tierUnlock in tierUnlocks)
		{
			tierUnlock.text.text = tierUnlock.limit.ToString();
			tierUnlock.lockImage.enabled = currentReputation < tierUnlock.limit;
		}
	}

	/// <summary>
	/// Plays the tier-up sound when newReputation reaches a tier the current reputation has not.
	/// </summary>
	public void CheckAndRunTierUp(int newReputation)
	{
		foreach (TierUnlock tierUnlock in tierUnlocks)
		{
			if (currentReputation < tierUnlock.limit && newReputation >= tierUnlock.limit)
			{
				if (currentTradingPost != null)
				{
					currentTradingPost.PlayTierUpSound();
				}
				return;
			}
		}
	}

	// Button: buy the item at buyableIndex of the open trading post.
	public void Buy(int buyableIndex)
	{
		Network_Player player = ComponentManager<Network_Player>.Value;
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		SO_TradingPost_Buyable.Instance buyable = currentTradingPost.buyableItems[buyableIndex];
		if (buyable.stock <= 0 || currentReputation < tierUnlocks[(int)buyable.tier].limit)
		{
			return;
		}
		foreach (Cost cost in buyable.cost)
		{
			if (player.Inventory.GetItemCount(cost.item) < cost.amount)
			{
				return;
			}
		}

		Message_TradingPost message = new Message_TradingPost(Messages.TradingPost_Purchase, network.NetworkIDManager, currentTradingPost.ObjectIndex, player.steamID.m_SteamID, buyable.reward.item.UniqueIndex);
		SendToHostOrApply(network, message);
	}

	// Button: sell one of the item at sellableIndex of TradingPost.SellableItems for reputation.
	public void Sell(int sellableIndex)
	{
		Network_Player player = ComponentManager<Network_Player>.Value;
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		SO_TradingPost_Sellable sellable = TradingPost.SellableItems[sellableIndex];
		if (player.Inventory.GetItemCount(sellable.sellableItem) < 1)
		{
			return;
		}
		player.Inventory.RemoveItem(sellable.sellableItem.UniqueName, 1);
		if (sellable.reward != null && sellable.reward.item != null)
		{
			player.Inventory.AddItem(sellable.reward.item.UniqueName, sellable.reward.amount);
		}
		currentTradingPost.PlaySellSound();

		Message_TradingPost message = new Message_TradingPost(Messages.TradingPost_Reputation, network.NetworkIDManager, currentTradingPost.ObjectIndex, player.steamID.m_SteamID, sellable.reputationReward);
		SendToHostOrApply(network, message);
	}

	private void SendToHostOrApply(Raft_Network network, Message_TradingPost message)
	{
		if (Raft_Network.IsHost)
		{
			if (currentTradingPost.Deserialize(message, network.HostID))
			{
				network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		else
		{
			network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}
}
