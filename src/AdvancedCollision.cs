/*
 * Checks whether this object's box colliders overlap anything on the block-creator overlap layer
 * and sorts the result into no overlap, a plain overlap, or an overlap with a block at nearly the
 * same local position. The colliders are gathered once in Awake, so IsOverlapping must run after
 * it. With no mask, each collider is tested for a single hit. With a mask, every hit per collider
 * is walked, and either the other block's mask or the given mask can waive a hit.
 */
using UnityEngine;

public class AdvancedCollision : MonoBehaviour
{
	[HideInInspector]
	public BoxCollider[] colliders;

	private void Awake()
	{
		colliders = GetComponents<BoxCollider>();
	}

	/// <summary>
	/// Returns the first result it finds, so the order of the colliders decides which case is
	/// reported. Hits on parentBlock itself are always skipped.
	/// </summary>
	public OverlappType IsOverlapping(BoxCollider[] advCollisions, SO_BlockCollisionMask mask, Block parentBlock)
	{
		if (mask == null)
		{
			BoxCollider[] array = colliders;
			Collider to;
			foreach (BoxCollider boxCollider in array)
			{
				if ((bool)boxCollider && Helper.IsColliding(boxCollider, LayerMasks.MASK_BlockCreatorOverlap, advCollisions, out to))
				{
					// A hit with no collider reported, or with no Block above the collider, counts
					// as a plain overlap.
					if (to == null)
					{
						return OverlappType.Overlapp;
					}
					Block componentInParent = to.GetComponentInParent<Block>();
					if (componentInParent == null)
					{
						return OverlappType.Overlapp;
					}
					if (!(componentInParent == parentBlock))
					{
						SO_BlockCollisionMask sO_BlockCollisionMask = componentInParent.blockCollisionMask;
						if (sO_BlockCollisionMask != null && sO_BlockCollisionMask.ignoreAll && sO_BlockCollisionMask.exceptSelf && parentBlock == componentInParent)
						{
							return OverlappType.Overlapp_Same;
						}
						// The hit counts unless the other block's mask ignores everything and also
						// ignores this block's buildable item.
						if (sO_BlockCollisionMask == null || !sO_BlockCollisionMask.ignoreAll || !sO_BlockCollisionMask.IgnoresBlock(parentBlock.buildableItem))
						{
							if (HasSamePosition(componentInParent, parentBlock))
							{
								return OverlappType.Overlapp_Same;
							}
							return OverlappType.Overlapp;
						}
					}
				}
			}
			return OverlappType.None;
		}
		// A mask that ignores everything without the exceptSelf flag means nothing can overlap.
		if (mask.ignoreAll && !mask.exceptSelf)
		{
			return OverlappType.None;
		}
		BoxCollider[] array2 = colliders;
		foreach (BoxCollider boxCollider2 in array2)
		{
			if (!boxCollider2)
			{
				continue;
			}
			Collider[] collisions = Helper.GetCollisions(boxCollider2, LayerMasks.MASK_BlockCreatorOverlap, advCollisions);
			foreach (Collider collider in collisions)
			{
				if (!(collider == null))
				{
					Block componentInParent2 = collider.GetComponentInParent<Block>();
					if (componentInParent2 == null)
					{
						return OverlappType.Overlapp;
					}
					if (!(componentInParent2 == parentBlock))
					{
						// The same-position test comes before any mask check, so a block in the
						// same spot reports Overlapp_Same even when a mask would waive the hit.
						if (HasSamePosition(componentInParent2, parentBlock))
						{
							return OverlappType.Overlapp_Same;
						}
						// A hit counts when the other block has no mask, or its mask neither
						// ignores everything nor ignores this item, and the given mask does not
						// ignore the other block's item.
						if ((!(componentInParent2.blockCollisionMask != null) || (!componentInParent2.blockCollisionMask.ignoreAll && !componentInParent2.blockCollisionMask.IgnoresBlock(parentBlock.buildableItem))) && !mask.IgnoresBlock(componentInParent2.buildableItem))
						{
							return OverlappType.Overlapp;
						}
					}
				}
			}
		}
		return OverlappType.None;
	}

	private bool HasSamePosition(Block block, Block block2)
	{
		// The test is strict. Offsets of (0.03, 0.04, 0) give a magnitude of exactly 0.05, which
		// does not count as the same position.
		return (block.transform.localPosition - block2.transform.localPosition).magnitude < 0.05f;
	}
}
