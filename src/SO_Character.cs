/*
 * A playable character (loaded by CharacterManager from Resources "SO_Character"): its index,
 * name, portrait and the model prefab a player of this character gets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SO_Character", menuName = "Character")]
public class SO_Character : ScriptableObject
{
	public int index;
	public string displayName;
	public Sprite sprite;
	public CharacterModelModifications modelPrefab;
}
