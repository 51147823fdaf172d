/*
 * An amount of one item: a price, a yield or a follow-up item. A class, so a found entry can be
 * changed in place (ColorMenu adds up paint costs this way).
 */
using System;

[Serializable]
public class Cost
{
	public Item_Base item;
	public int amount;

	public Cost()
	{
	}

	public Cost(Item_Base item, int amount)
	{
		this.item = item;
		this.amount = amount;
	}

	public Cost(Cost other)
	{
		item = other.item;
		amount = other.amount;
	}
}
