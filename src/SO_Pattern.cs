/*
 * Asset pairing a unique pattern index with the sprite shown on its button.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Pattern", menuName = "Raft/Miscellaneous/Pattern", order = 1)]
public class SO_Pattern : ScriptableObject
{
	public uint uniquePatternIndex;

	public Sprite buttonSprite;
}
