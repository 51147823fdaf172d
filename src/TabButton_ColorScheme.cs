/*
 * A tab whose tabIndex selects an outfit. Clicking applies that outfit from the character's model
 * prefab to the meshes of the character tab last chosen in the character box. This happens only
 * when that character exists and its tab is interactable.
 */
using UnityEngine;

public class TabButton_ColorScheme : TabButton
{
	[SerializeField]
	private CharacterBox characterBox;

	public override void OnPointerClick()
	{
		base.OnPointerClick();
		ApplyColorScheme();
	}

	public void ApplyColorScheme()
	{
		SO_Character characterFromIndex = CharacterManager.GetCharacterFromIndex(characterBox.lastValidModelIndex);
		if (!(characterFromIndex != null))
		{
			return;
		}
		TabButton_Character tabButton_Character = characterBox.tabGroupCharacter.tabButtons[characterBox.lastValidModelIndex] as TabButton_Character;
		if (!(tabButton_Character != null) || !tabButton_Character.IsInteractable)
		{
			return;
		}
		Outfit outfit = characterFromIndex.modelPrefab.outfits[tabIndex];
		if (outfit != null)
		{
			outfit.ApplyOutfit(tabButton_Character.bodyMesh, null, tabButton_Character.hairMeshes);
		}
	}
}
