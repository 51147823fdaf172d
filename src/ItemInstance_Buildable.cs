/*
 * How an item is built: the block prefabs it places (one per surface type, DPS), whether it is a
 * placeable, how it is painted, its mirrored version, and the items it can be upgraded to.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemInstance_Buildable
{
	public Block[] blockPrefabs = new Block[0];
	public bool Placeable;
	public bool Paintable;
	public bool DecorationPaint;
	public Axis PrimaryPaintAxis;
	public PaintMode PaintMode;
	public Item_Base MirroredVersion;
	public bool HideWhenOverlapSamePos;
	public bool PlayParticlesWhenRemoved = true;
	public bool ReturnPlaceablesWhenUpgraded;
	public float UnstableCheckDistance = 1.5f;
	public BlockUpgrades Upgrades = new BlockUpgrades();

	public bool HasBuildablePrefabs
	{
		get { return blockPrefabs != null && blockPrefabs.Length > 0; }
	}

	/// <summary>
	/// The prefab placed on a surface of the given type, or null when the item has none for it.
	/// </summary>
	public Block GetBlockPrefab(DPS dpsType)
	{
		if (blockPrefabs == null)
		{
			return null;
		}
		foreach (Block prefab in blockPrefabs)
		{
			if (prefab != null && prefab.dpsType == dpsType)
			{
				return prefab;
			}
		}
		return null;
	}

	public ItemInstance_Buildable Clone()
	{
		return (ItemInstance_Buildable)MemberwiseClone();
	}

	/// <summary>
	/// Upgrades of a block: building an upgrade item onto it replaces it with the new item.
	/// </summary>
	[Serializable]
	public class BlockUpgrades
	{
		public Item_Base[] upgradeItems = new Item_Base[0];
		public Item_Base[] newItems = new Item_Base[0];

		public bool HasUpgrades()
		{
			return upgradeItems != null && upgradeItems.Length > 0;
		}

		public Item_Base GetNewItemFromUpgradeItem(Item_Base upgradeItem)
		{
			for (int i = 0; i < upgradeItems.Length && i < newItems.Length; i++)
			{
				if (upgradeItems[i] == upgradeItem)
				{
					return newItems[i];
				}
			}
			return null;
		}
	}
}
