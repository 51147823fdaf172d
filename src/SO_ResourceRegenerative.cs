/*
 * Settings for a regrowing resource: the base regrow time, the resource item, a collection item
 * and the aim sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ResourceRegenerativeObject", menuName = "Raft/Item/ResourceRegenerativeObject")]
public class SO_ResourceRegenerative : ScriptableObject
{
	public float originRegenTime;

	public Item_Base resource;

	public Item_Base collectionItem;

	public AimSprite aimAtSprite;
}
