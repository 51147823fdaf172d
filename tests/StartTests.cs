using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start as a user runs it: the game quick-started, hosted and left through its menus, and a
// world it saved loaded back through the main menu's load box.
public class StartTests
{
	[Fact]
	public void QuickStartHostsSpawnsThePlayerAndSavesTheWorldWhenLeft()
	{
		Engine.Fresh();
		Assert.Equal(0, Program.Main(new[] { "2", Raft_Network.GameSceneName }));

		// Only a host writes the world; the local player is saved in it.
		Assert.True(Host.QuitRequested);
		SaveAndLoad save = ComponentManager<SaveAndLoad>.Value;
		RGD_Game world = save.GetLatestRGDGameFromBackupFolders(new DirectoryInfo(SaveAndLoad.WorldPath + "QuickStartGame"), out DirectoryInfo folder);
		Assert.EndsWith("-Latest", folder.Name);
		Assert.Equal("QuickStartGame", world.name);
		Assert.NotNull(save.Load<RGD_Users>(SaveAndLoad.RGDUserPath).GetUser(SaveAndLoad.WorldGuid, SteamUser.GetSteamID().m_SteamID));
	}

	[Fact]
	public void WorldSavedInTheGameIsLoadedFromTheMainMenusLoadBox()
	{
		// New game, its name, Create; then playing on, saved and left through the pause menu.
		Engine.Fresh();
		Start(Raft_Network.MenuSceneName);
		SceneFile.Click(Scenes.NewGameButton);
		Scenes.WorldNameField.text = "Island";
		Frames(1);
		SceneFile.Click(Scenes.CreateGameButton);
		Frames(60);
		Network_Player player = ComponentManager<Raft_Network>.Value.GetLocalPlayer();
		player.Inventory.AddItem("Hook_Plastic", 5);
		int hooks = player.Inventory.GetItemCount("Hook_Plastic");
		GameManager.TimePlayed = 500f;
		int blocks = BlockCreator.GetPlacedBlocks().Count;

		Host.SetKey(KeyCode.Escape, true);
		Frames(1);
		Host.SetKey(KeyCode.Escape, false);
		PauseMenu pause = UnityEngine.Object.FindObjectOfType<PauseMenu>();
		SceneFile.Click(pause.transform.Find("PausePanel/Buttons/SaveWorld").GetComponent<Button>());
		pause.ExitToMainMenuButton();
		SceneFile.Click(Scenes.YesExitButton);
		Frames(30);
		Assert.Equal(Raft_Network.MenuSceneName, SceneManager.GetActiveScene().name);

		LoadGameBox box = LoadBox(out Button load);
		UnityEngine.Object.FindObjectOfType<StartMenuScreen>().ShowBox(box);
		box.GetComponentInChildren<LoadGame_Selection>().OnSelected();
		Frames(1);
		SceneFile.Click(load);
		Frames(60);
		SteamAPI.Shutdown();

		player = ComponentManager<Raft_Network>.Value.GetLocalPlayer();
		Assert.Equal(Raft_Network.GameSceneName, SceneManager.GetActiveScene().name);
		Assert.Equal(blocks, BlockCreator.GetPlacedBlocks().Count);
		Assert.Equal(hooks, player.Inventory.GetItemCount("Hook_Plastic"));
		Assert.InRange(GameManager.TimePlayed, 500f, 510f);
	}

	static void Start(string scene)
	{
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(scene);
		Frames(60);
	}

	// The menu's load box as the scene holds it, with its world entry prefab; returns its Load button.
	static LoadGameBox LoadBox(out Button load)
	{
		GameObject go = SceneFile.Child(UnityEngine.Object.FindObjectOfType<StartMenuScreen>().gameObject, "LoadGameBox", false);
		LoadGameBox box = SceneFile.Add<LoadGameBox>(go);
		SceneFile.Set(box, "versionControlBox", SceneFile.Add<LoadGameVersionControlBox>(SceneFile.Child(go, "VersionControl", false)));
		SceneFile.Set(box, "deleteGameBox", SceneFile.Add<DeleteGameBox>(SceneFile.Child(go, "Delete", false)));
		ScrollRect games = SceneFile.Add<ScrollRect>(SceneFile.Child(go, "Games"));
		games.content = SceneFile.Add<RectTransform>(SceneFile.Child(games.gameObject, "Content"));
		SceneFile.Set(box, "scrollRect", games);
		GameObject selection = SceneFile.Prefab("LoadGame_Selection");
		LoadGame_Selection selectionScript = SceneFile.Add<LoadGame_Selection>(selection);
		SceneFile.Controls(selectionScript);
		selectionScript.image_selection = SceneFile.Add<Image>(SceneFile.Child(selection, "Selected", false));
		selectionScript.image_error = SceneFile.Add<Image>(SceneFile.Child(selection, "Error", false));
		SceneFile.Set(box, "loadGameSelectionPrefab", selectionScript);
		load = SceneFile.Button(go, "Load", box.Button_LoadGame);
		SceneFile.Set(box, "loadButton", load);
		SceneFile.Controls(box);
		return box;
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Thread.Sleep(5);
			SteamAPI.RunCallbacks();
			Host.RunFrames(1);
		}
	}
}
