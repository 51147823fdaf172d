using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Engine;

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

		Transform menu = UnityEngine.Object.FindObjectOfType<StartMenuScreen>().transform;
		SceneFile.Click(menu.Find("LoadGame").GetComponent<Button>());
		menu.GetComponentInChildren<LoadGame_Selection>().OnSelected();
		Frames(1);
		SceneFile.Click(menu.Find("LoadGameBox/Load").GetComponent<Button>());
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
}
