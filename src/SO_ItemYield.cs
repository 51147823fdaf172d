/*
 * Asset listing the Cost entries that make up an item's yield.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ItemYield", menuName = "Raft/Item/ItemYield")]
public class SO_ItemYield : ScriptableObject
{
	public System.Collections.Generic.List<Cost> yieldAssets;
}
