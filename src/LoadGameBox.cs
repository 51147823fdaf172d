/*
 * Shows the saved worlds and hosts the chosen one. LoadInSavedGames builds one row per world
 * folder, newest first. Each row calls Button_SelectLoad, which sets the static
 * SaveAndLoad.WorldToLoad and the game mode. Button_LoadGame may swap that world for a backup
 * chosen in the version-control box, then hosts through Raft_Network with the join setting and
 * password picked here. Update keeps the buttons and the version text in step with the selection
 * every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

public class LoadGameBox : MenuBox
{
	[SerializeField]
	private Dropdown authSettingDropdown;
	[SerializeField]
	private Toggle allowFriendlyFireToggle;
	[SerializeField]
	private LoadGame_Selection loadGameSelectionPrefab;
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private Button deleteButton;
	[SerializeField]
	private Button loadButton;
	[SerializeField]
	private Button versionControlButton;
	[SerializeField]
	private DeleteGameBox deleteGameBox;
	[SerializeField]
	private InputField inputfield_Password;
	[SerializeField]
	private Text saveFileVersioningText;
	[SerializeField]
	private LoadGameVersionControlBox versionControlBox;

	[HideInInspector]
	public LoadGame_Selection selectedGame;

	private List<LoadGame_Selection> loadGameSelections = new List<LoadGame_Selection>();
	private Raft_Network network;

	private void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
	}
	public override void Update()
	{
		base.Update();
		if (selectedGame != null)
		{
			saveFileVersioningText.text = selectedGame.GetSaveFileStatusStringFromSave();
		}
		bool loadButtonActive = selectedGame != null && selectedGame.IsSelectionLoadable;
		bool deleteButtonActive = selectedGame != null;
		bool versionControlButtonActive = selectedGame != null && !versionControlBox.IsOpen;

		versionControlButton.interactable = versionControlButtonActive;
		deleteButton.interactable = deleteButtonActive;
		loadButton.interactable = loadButtonActive;
	}

	public override void Open()
	{
		base.Open();
		LoadInSavedGames();
	}

	public void LoadInSavedGames()
	{
		SaveAndLoad saveAndLoad = ComponentManager<SaveAndLoad>.Value;
		saveAndLoad.CreateNecessaryLoadDirectories();

		ClearLoadGameSelections();

		// Conversion runs before the folders are listed, so converted saves appear in this same
		// pass.
		saveAndLoad.ConvertAllOldSavesToNewFormat();
		DirectoryInfo[] directoryInfos = new DirectoryInfo(SaveAndLoad.WorldPath).GetDirectories();

		List<GameToFolderConnection> rgdGames = new List<GameToFolderConnection>();
		foreach (DirectoryInfo directoryInfo in directoryInfos)
		{
			// The backup folder sits beside the world folders and is skipped.
			if (!directoryInfo.Name.Equals(SaveAndLoad.BackupFolderName))
			{
				DirectoryInfo gameDirectoryInfo;
				RGD_Game rgdGame = saveAndLoad.GetLatestRGDGameFromBackupFolders(directoryInfo, out gameDirectoryInfo);
				rgdGames.Add(new GameToFolderConnection()
				{
					rgdGame = rgdGame,
					directoryInfo = directoryInfo,
					gameDirectoryInfo = gameDirectoryInfo,
				});
			}
		}

		// InGameTicks falls back to the backup folder's date and then to -1, so a corrupt world
		// with no readable date sorts last.
		IOrderedEnumerable<GameToFolderConnection> orderedRGDGames = rgdGames.OrderByDescending((con) => con.InGameTicks);
		foreach (GameToFolderConnection con in orderedRGDGames)
		{
			LoadGame_Selection loadGameSelection = Instantiate(loadGameSelectionPrefab, scrollRect.content);
			loadGameSelection.SetInfo(con);
			loadGameSelections.Add(loadGameSelection);
		}
	}

	private void ClearLoadGameSelections()
	{
		for (int i = 0; i < loadGameSelections.Count; i++)
		{
			Destroy(loadGameSelections[i].gameObject);
		}
		loadGameSelections.Clear();
	}

	public void Button_SelectLoad(LoadGame_Selection selection)
	{
		selectedGame = selection;
		SaveAndLoad.WorldToLoad = selection.rgdGame;

		if (SaveAndLoad.WorldToLoad != null)
		{
			GameModeValueManager.SelectCurrentGameMode(SaveAndLoad.WorldToLoad.mode);
		}

		// Reopening refreshes the version list for the newly chosen world.
		if (versionControlBox.IsOpen)
		{
			Button_VersionControl();
		}
	}

	public void Button_VersionControl()
	{
		versionControlBox.selectedGame = selectedGame;
		versionControlBox.Open();
	}

	public void Button_Close()
	{
		Close();

		// Closing the version box also reloads this list through that box's own Close.
		if (versionControlBox.IsOpen)
		{
			versionControlBox.Close();
		}
	}

	public void Button_LoadGame()
	{
		// A backup chosen in the open version box overrides the world set by Button_SelectLoad. A
		// corrupt backup leaves WorldToLoad null, and the load then stops below.
		if (versionControlBox.IsOpen && LoadGame_VersionSelection.selectedVersionSelection != null)
		{
			SaveAndLoad.WorldToLoad = LoadGame_VersionSelection.selectedVersionSelection.gameFolderCon.rgdGame;
			if (SaveAndLoad.WorldToLoad != null)
			{
				GameModeValueManager.SelectCurrentGameMode(SaveAndLoad.WorldToLoad.mode);
			}
		}

		if (SaveAndLoad.WorldToLoad == null)
		{
			return;
		}

		GameManager.IsInNewGame = false;
		GameManager.FriendlyFire = allowFriendlyFireToggle.isOn;
		network.HostGame
		(
			CheckAuthSettingFromDropdown(),
			inputfield_Password.text
		);
	}

	public void Button_DeleteGame()
	{
		deleteGameBox.Open();
	}

	public void Button_OpenSaveFolderPath()
	{
		try
		{
			string selectionPath = SaveAndLoad.WorldPath;
			// explorer.exe expects backslash paths, and /select, opens the parent folder with the
			// item highlighted.
			selectionPath = selectionPath.Replace("/", "\\");
			Process.Start("explorer.exe", "/select," + selectionPath);
		}
		catch (Exception ex)
		{
			Debug.Log($"Button_OpenSaveFolderPath() - {ex}");
		}
	}

	public void DeleteSave()
	{
		if (selectedGame != null)
		{
			string path = string.Empty;
			// The row's name text is the world folder's name, set in LoadGame_Selection.SetInfo,
			// so this rebuilds the folder path.
			path = Path.Combine(SaveAndLoad.WorldPath, selectedGame.text_GameName.text);
			if (Directory.Exists(path))
			{
				try
				{
					Directory.Delete(path, recursive: true);
					loadGameSelections.Remove(selectedGame);
					Destroy(selectedGame.gameObject);
					selectedGame = null;
				}
				catch (Exception e)
				{
					// On failure the row and the selection stay in place.
					FileManager.HandleSystemError(e);
				}
			}
		}
	}

	public void OnAllowFriendsToggle()
	{
		// Password and friendly fire matter only when others can join, so both are hidden for
		// ALLOW_NONE.
		inputfield_Password.gameObject.SetActive(CheckAuthSettingFromDropdown() != RequestJoinAuthSetting.ALLOW_NONE);
		allowFriendlyFireToggle.gameObject.SetActive(CheckAuthSettingFromDropdown() != RequestJoinAuthSetting.ALLOW_NONE);
	}

	public RequestJoinAuthSetting CheckAuthSettingFromDropdown()
	{
		RequestJoinAuthSetting requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_FRIENDS;
		// Index 0 means friends, 1 means none and 2 means all; any other index falls back to
		// friends.
		switch (authSettingDropdown.value)
		{
			case 0:
				requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_FRIENDS;
				break;
			case 1:
				requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_NONE;
				break;
			case 2:
				requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_ALL;
				break;
		}

		return requestJoinAuthSetting;
	}
}
