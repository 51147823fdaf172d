using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which blocks a block may overlap when it is built. ignoreAll lets it overlap every block,
/// exceptSelf then still counts blocks of its own kind.
/// </summary>
[CreateAssetMenu(fileName = "BlockCollisionMask", menuName = "Raft/Building/BlockCollisionMask")]
public class SO_BlockCollisionMask : ScriptableObject
{
	public bool ignoreAll;
	public bool exceptSelf;
	public List<Item_Base> ignoredBlocks = new List<Item_Base>();

	public bool IgnoresBlock(Item_Base blockItem)
	{
		return blockItem != null && ignoredBlocks.Contains(blockItem);
	}
}
