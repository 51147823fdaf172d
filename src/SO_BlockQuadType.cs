using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kind of build quad: the buildable items that may be placed on quads of this kind.
/// </summary>
[CreateAssetMenu(fileName = "BlockQuadType", menuName = "Raft/Building/BlockQuadType")]
public class SO_BlockQuadType : ScriptableObject
{
	public List<Item_Base> acceptableBlockTypes = new List<Item_Base>();

	public bool AcceptsBlock(Item_Base blockItem)
	{
		return blockItem != null && acceptableBlockTypes.Contains(blockItem);
	}
}
