using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Engine;

// The start's main menu clicked as a user does: a character and its outfit chosen in the character box, kept
// and worn in the world; a saved world picked and loaded in the load box after another is deleted; and a
// copied research row learning its recipe.
public class MainMenuTests : System.IDisposable
{
	public void Dispose()
	{
		SteamAPI.Shutdown();
	}

	static Transform StartMenu()
	{
		Engine.Fresh();
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.MenuSceneName);
		Frames(60);
		return Object.FindObjectOfType<StartMenuScreen>().transform;
	}

	static void Click(Transform menu, string path)
	{
		SceneFile.Click(menu.Find(path).GetComponent<Button>());
	}

	[Fact]
	public void CharacterChosenInTheCharacterBoxIsKept()
	{
		Transform menu = StartMenu();
		List<string> errors = new List<string>();
		Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Exception) errors.Add(condition); };
		Application.logMessageReceived += log;
		Click(menu, "Character");
		Frames(1);
		Click(menu, "CharacterBox/Characters/Character1");
		menu.Find("CharacterBox/ColorSchemes/ColorScheme1").GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(EventSystem.current));
		menu.Find("CharacterBox/Name").GetComponent<InputField>().text = "Cora";
		Click(menu, "NewGame");

		RGD_Settings_Character saved = ComponentManager<Settings>.Value.Load().character;
		Assert.Equal(1, saved.ModelIndex);
		Assert.Equal("Cora", saved.Name);
		Assert.Equal(1, saved.OutfitIndex);
		// Opened again, as on the first opening, the box logs no exception.
		Click(menu, "Character");
		Frames(1);
		Application.logMessageReceived -= log;
		Assert.Empty(errors);
		Click(menu, "NewGame");
		Scenes.WorldNameField.text = "Cove";
		Frames(1);
		SceneFile.Click(Scenes.CreateGameButton);
		Frames(60);
		CharacterModelModifications model = ComponentManager<Raft_Network>.Value.GetLocalPlayer().currentModel;
		Assert.Same(model.outfits[1].bodyMaterial, model.fullBodyMesh.sharedMaterial);
	}

	// Two worlds made through New game, each left to the menu; the second deleted with Yes, the first loaded.
	[Fact]
	public void SavedWorldIsPickedAndLoadedAnotherDeletedWithYes()
	{
		Transform menu = StartMenu();
		foreach (string world in new[] { "Island", "Reef" })
		{
			SceneFile.Click(Scenes.NewGameButton);
			Scenes.WorldNameField.text = world;
			Frames(1);
			SceneFile.Click(Scenes.CreateGameButton);
			Frames(60);
			Press(KeyCode.Escape);
			Object.FindObjectOfType<PauseMenu>().ExitToMainMenuButton();
			SceneFile.Click(Scenes.YesExitButton);
			SceneFile.Click(Scenes.SaveAndExitButton);
			Frames(30);
			menu = Object.FindObjectOfType<StartMenuScreen>().transform;
		}

		Click(menu, "LoadGame");
		Transform entries = menu.Find("LoadGameBox/Games/Content");
		Assert.Equal(2, entries.childCount);
		SceneFile.Click(Entry(entries, "Reef"));
		Frames(1);
		Click(menu, "LoadGameBox/Delete");
		Click(menu, "DeleteGameBox/Yes");
		Frames(1);
		Assert.False(Directory.Exists(SaveAndLoad.WorldPath + "Reef"));
		SceneFile.Click(Entry(entries, "Island"));
		Frames(1);
		Click(menu, "LoadGameBox/Load");
		Frames(60);

		Assert.Equal(Raft_Network.GameSceneName, SceneManager.GetActiveScene().name);
		Assert.Equal("Island", SaveAndLoad.WorldToLoad.name);
	}

	static Button Entry(Transform entries, string world)
	{
		foreach (LoadGame_Selection entry in entries.GetComponentsInChildren<LoadGame_Selection>())
		{
			if (entry.text_GameName.text == world)
			{
				return entry.GetComponent<Button>();
			}
		}
		return null;
	}

	// Every ingredient of a recipe researched, as the research button does, lets its row's Learn be clicked.
	[Fact]
	public void CopiedResearchRowsLearnButtonLearnsItsRecipe()
	{
		Item_Base plank = null;
		Item_Base spear = null;
		StartGame(() =>
		{
			plank = Resources.Load<Item_Base>("IItems/Plank");
			spear = ScenePlayerTests.Item("Spear", 12);
			spear.settings_recipe.NewCost = new[] { new CostMultiple { items = new[] { plank }, amount = 1 } };
		});
		Inventory_ResearchTable menu = ComponentManager<Inventory_ResearchTable>.Value;
		menu.Research(plank);
		ResearchMenuItem row = Assert.Single(menu.GetMenuItems());

		SceneFile.Click(row.transform.Find("Learn").GetComponent<Button>());

		Assert.True(row.Learned);
		Assert.True(spear.settings_recipe.Learned);
	}
}
