/*
 * Draws items from its Randomizer, either one at a time or as a batch.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RandomDropper", menuName = "Raft/Item/RandomDropper")]
public class SO_RandomDropper : ScriptableObject
{
	public Item_Base[] GetRandomItems(int amountOfItems)
	{
		if (this.randomizer != null)
		{
			return this.randomizer.GetRandomItems<Item_Base>(amountOfItems);
		}
		// Without a randomizer this returns an array of the requested length holding only nulls,
		// so 3 gives three empty slots.
		return new Item_Base[amountOfItems];
	}

	public Item_Base GetRandomItem()
	{
		if (this.randomizer != null)
		{
			return this.randomizer.GetRandomItem<Item_Base>();
		}
		// Null means no randomizer is assigned.
		return null;
	}

	public Randomizer randomizer;
}
