/*
 * Lets the player edit their name, character model and outfit, reading them from Settings.Current
 * on Open and writing them back and saving on Close. Open selects the stored model tab, leaves
 * only tabs of unlocked characters clickable, fills the outfit buttons with sprites and applies
 * the stored outfit. SelectCharacter keeps the clicked index in modelIndex but moves
 * lastValidModelIndex only for unlocked characters. Outfit sprites follow lastValidModelIndex, and
 * Close saves lastValidModelIndex, so a locked tab clicked while the box is open is never written
 * to settings.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterBox : MenuBox
{
	private void Start()
	{
		this.settings = ComponentManager<Settings>.Value;
	}

	public override void Open()
	{
		base.Open();
		// Settings is fetched here as well because Open can run before Start has set the field.
		if (this.settings == null)
		{
			this.settings = ComponentManager<Settings>.Value;
		}
		RGD_Settings current = this.settings.Current;
		this.nameInputfield.text = current.character.Name;
		this.modelIndex = current.character.ModelIndex;
		// lastValidModelIndex starts at the stored model even if that model is not in the unlocked
		// list.
		this.lastValidModelIndex = this.modelIndex;
		this.tabGroupCharacter.SelectTab(this.lastValidModelIndex);
		List<int> allUnlockedCharacters = this.GetAllUnlockedCharacters();
		foreach (TabButton tabButton in this.tabGroupCharacter.tabButtons)
		{
			// A tab stays clickable only if its tabIndex appears in the unlocked list, which
			// merges CharacterManager's indexes with charactersUnlockedFromBeginning.
			tabButton.SetInteractability(allUnlockedCharacters.Contains(tabButton.tabIndex));
		}
		this.RefreshOutfitSprites();
		// The stored outfit is reapplied only when the selected model tab is interactable.
		if (this.tabGroupCharacter.SelectedTabButton != null && this.tabGroupCharacter.SelectedTabButton.IsInteractable)
		{
			this.tabGroupColorScheme.SelectTab(current.character.OutfitIndex);
			this.ApplyCurrentColorSchemeToCharacter();
		}
	}

	public override void Close()
	{
		// A locked model is still selected here, so the tab selection returns to the last unlocked
		// one before the values are saved.
		if (this.modelIndex != this.lastValidModelIndex)
		{
			this.modelIndex = this.lastValidModelIndex;
			if (this.tabGroupCharacter.SelectedTabButton != null)
			{
				this.tabGroupCharacter.SelectedTabButton.OnPointerExit(true);
			}
			this.tabGroupCharacter.SelectTab(this.modelIndex);
		}
		if (this.settings == null)
		{
			this.settings = ComponentManager<Settings>.Value;
		}
		RGD_Settings current = this.settings.Current;
		current.character.Name = this.nameInputfield.text;
		current.character.ModelIndex = this.modelIndex;
		// With no colour-scheme tab selected, outfit 0 is saved.
		current.character.OutfitIndex = ((this.tabGroupColorScheme.SelectedTabButton != null) ? this.tabGroupColorScheme.SelectedTabButton.tabIndex : 0);
		this.settings.Save(current);
		base.Close();
	}

	public void SelectCharacter(int index)
	{
		this.modelIndex = index;
		// Example: unlocked {0, 2}, last valid 0, SelectCharacter(1) gives modelIndex 1 with
		// lastValidModelIndex still 0, so the outfit sprites stay those of character 0.
		if (this.GetAllUnlockedCharacters().Contains(index))
		{
			this.lastValidModelIndex = index;
		}
		this.ApplyCurrentColorSchemeToCharacter();
		this.RefreshOutfitSprites();
	}

	public void OnInputNameChanged()
	{
		// A change that arrives in a frame where Escape is pressed is not stored, so
		// OnInputNameComplete writes back the last name typed before it.
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			this.newName = this.nameInputfield.text;
		}
	}

	public void OnInputNameComplete()
	{
		this.nameInputfield.text = this.newName;
	}

	private void ApplyCurrentColorSchemeToCharacter()
	{
		// Only a selected TabButton_ColorScheme can apply colours; any other button type is
		// ignored.
		if (this.tabGroupColorScheme.SelectedTabButton != null && this.tabGroupColorScheme.SelectedTabButton is TabButton_ColorScheme)
		{
			(this.tabGroupColorScheme.SelectedTabButton as TabButton_ColorScheme).ApplyColorScheme();
		}
	}

	private void RefreshOutfitSprites()
	{
		// Uses lastValidModelIndex so a locked selection keeps showing the previous character's
		// outfits; an unknown index returns null and no sprite changes.
		SO_Character characterFromIndex = CharacterManager.GetCharacterFromIndex(this.lastValidModelIndex);
		if (characterFromIndex != null)
		{
			// Outfit buttons and the prefab's outfits are paired by position: button i shows
			// outfits[i].
			for (int i = 0; i < this.tabGroupColorScheme.tabButtons.Length; i++)
			{
				TabButton tabButton = this.tabGroupColorScheme.tabButtons[i];
				// A missing button or outfit is logged and skipped, and the loop goes on with the
				// next button.
				if (tabButton == null || tabButton.button == null)
				{
					Debug.Log("Tab button is null in character box colorscheme");
				}
				else if (characterFromIndex.modelPrefab == null || characterFromIndex.modelPrefab.outfits == null || characterFromIndex.modelPrefab.outfits[i] == null)
				{
					Debug.Log("Can't find sprite from soCharacter in character box");
				}
				else
				{
					tabButton.button.image.sprite = characterFromIndex.modelPrefab.outfits[i].sprite;
				}
			}
		}
	}

	private List<int> GetAllUnlockedCharacters()
	{
		List<int> unlockedCharacterIndexes = CharacterManager.GetUnlockedCharacterIndexes();
		// Characters in charactersUnlockedFromBeginning count as unlocked whatever
		// CharacterManager reports.
		unlockedCharacterIndexes.AddRangeUniqueOnly(this.charactersUnlockedFromBeginning);
		return unlockedCharacterIndexes;
	}

	[SerializeField]
	private InputField nameInputfield;

	public TabGroup tabGroupCharacter;

	[SerializeField]
	private TabGroup tabGroupColorScheme;

	[SerializeField]
	private List<int> charactersUnlockedFromBeginning;

	/// <summary>
	/// Last model index that was either loaded from settings or clicked while unlocked; this is the
	/// value Close saves.
	/// </summary>
	[HideInInspector]
	public int lastValidModelIndex;

	private Settings settings;

	private string newName;

	/// <summary>
	/// May hold a locked index between SelectCharacter and Close.
	/// </summary>
	private int modelIndex;
}
