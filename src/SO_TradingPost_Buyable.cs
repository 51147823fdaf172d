/*
 * Trading post offer template. CreateInstance gives each runtime offer its own reward, cost array,
 * stock and tier, so selling changes the instance and not the asset.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "SO_TradingPost_Buyable", menuName = "Raft/TradingPost/Buyable")]
public class SO_TradingPost_Buyable : ScriptableObject
{
	public int sortingOrder;

	public TradingPost.Tier tier;

	public int startStock = 1;

	public Cost reward;

	public Cost[] cost;

	public SO_TradingPost_Buyable.Instance CreateInstance()
	{
		SO_TradingPost_Buyable.Instance instance = new SO_TradingPost_Buyable.Instance();
		// A new reward and a new cost array keep the instance's slots apart from the asset's.
		instance.reward = new Cost(this.reward.item, this.reward.amount);
		instance.cost = new Cost[this.cost.Length];
		this.cost.CopyTo(instance.cost, 0);
		// Stock starts at startStock, which defaults to 1.
		instance.stock = this.startStock;
		instance.tier = this.tier;
		return instance;
	}

	public class Instance
	{
		public int stock = 1;

		public TradingPost.Tier tier;

		public Cost reward;

		public Cost[] cost;
	}
}
