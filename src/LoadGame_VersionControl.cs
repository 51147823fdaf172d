/*
 * Lists the backup snapshots kept inside one world folder and lets the player pick or delete one.
 * GameToFolderConnection pairs a world folder with a snapshot folder and its parsed RGD_Game, and
 * gives a time to sort by. LoadGameVersionControlBox fills a fixed set of slot children from those
 * pairs on Open. LoadGameBox reads the static selected slot when loading, and Close clears that
 * selection and reloads the world list.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class GameToFolderConnection
{
	/// <summary>
	/// Null == Corrupt
	/// </summary>
	public RGD_Game rgdGame;
	public DirectoryInfo directoryInfo;
	public DirectoryInfo gameDirectoryInfo;
	/// <summary>
	/// Returns -1 if fails to get a time
	/// </summary>
	public long InGameTicks
	{
		get
		{
			if (rgdGame != null)
			{
				// A readable save wins over the folder name; the folder name is tried only for
				// corrupt snapshots.
				return rgdGame.lastPlayedDateTicks;
			}
			else if (gameDirectoryInfo != null && SaveAndLoad.ConvertBackupFolderNameToDateTime(gameDirectoryInfo.Name, out System.DateTime result))
			{
				return result.Ticks;
			}
			else
			{
				return -1;
			}
		}
	}
}


public class LoadGameVersionControlBox : MenuBox
{
	[SerializeField]
	private Text text_saveName;
	[SerializeField]
	private Button button_loadgame;
	[SerializeField]
	private Button button_deleteVersion;
	[SerializeField]
	private DeleteGameVersionBox deleteGameVersionBox;
	[SerializeField]
	private LoadGameBox loadGameBox;
	[HideInInspector]
	public LoadGame_Selection selectedGame;

	private LoadGame_VersionSelection[] versionSelectionPrefabs;
	private List<GameToFolderConnection> backupRGDGames = new List<GameToFolderConnection>();

	public override void Update()
	{
		base.Update();

		
		LoadGame_VersionSelection versionSelection = LoadGame_VersionSelection.selectedVersionSelection;

		// Loading needs a readable RGD_Game, but a corrupt snapshot can still be deleted.
		button_loadgame.interactable = selectedGame != null && versionSelection != null && versionSelection.gameFolderCon != null && versionSelection.gameFolderCon.rgdGame != null ;
		button_deleteVersion.interactable = selectedGame != null && versionSelection != null && versionSelection.gameFolderCon != null;

	}

	public override void Open()
	{
		base.Open();
		text_saveName.text = selectedGame != null ? selectedGame.text_GameName.text : string.Empty;

		if (versionSelectionPrefabs == null)
		{
			// Slots are gathered once and reused. This overload of GetComponentsInChildren skips
			// inactive children, so only slots active on the first Open are found.
			versionSelectionPrefabs = GetComponentsInChildren<LoadGame_VersionSelection>();

			if(8 > versionSelectionPrefabs.Length)
			{
				Debug.LogError("There is not enough 'LoadGameVersionSelections' in menu compared to how many Raft can save as backups");
			}
		}

		if (backupRGDGames == null)
		{
			backupRGDGames = new List<GameToFolderConnection>();
		}
		else
		{
			backupRGDGames.Clear();
		}

		SaveAndLoad saveAndLoad = ComponentManager<SaveAndLoad>.Value;
		if (saveAndLoad != null && selectedGame != null)
		{
			// Each subfolder is one snapshot. A folder with no readable RGD file still gets an
			// entry with a null game, so it shows as an error.
			foreach (DirectoryInfo directoryInfo in selectedGame.directoryInfo.GetDirectories())
			{
				RGD_Game[] rgdGames = saveAndLoad.GetRGDGamesFromFolder(directoryInfo.FullName + "/");
				if (rgdGames.ContainsItems())
				{
					backupRGDGames.Add(new GameToFolderConnection()
					{
						rgdGame = rgdGames[0],
						directoryInfo = directoryInfo.Parent,
						gameDirectoryInfo = directoryInfo,
					});
				}
				else
				{
					backupRGDGames.Add(new GameToFolderConnection()
					{
						rgdGame = null,
						directoryInfo = directoryInfo.Parent,
						gameDirectoryInfo = directoryInfo,
					});
				}
			}
		}



		//newest snapShots should be first.
		if (backupRGDGames.ContainsItems())
		{
			backupRGDGames.Reverse();
		}

		if (versionSelectionPrefabs.ContainsItems())
		{
			LoadGame_VersionSelection firstVersionSelection = null;
			for (int i = 0; i < versionSelectionPrefabs.Length; i++)
			{
				LoadGame_VersionSelection versionSelection = versionSelectionPrefabs[i];
				// Slot i shows snapshot i. With three snapshots and eight slots, slots 0 to 2 are
				// filled and 3 to 7 are hidden. Snapshots beyond the slot count are not shown.
				versionSelection.gameObject.SetActiveSafe(i < backupRGDGames.Count);

				if (versionSelection.gameObject.activeSelf)
				{
					GameToFolderConnection gameFolderCon = backupRGDGames[i];
					versionSelection.SetInfo(gameFolderCon);

					if (firstVersionSelection == null)
					{
						firstVersionSelection = versionSelection;

					}
				}
			}

			if (firstVersionSelection != null)
			{
				// The first filled slot is selected, so a load works without another click.
				firstVersionSelection.OnSelected();
			}
		}
	}

	public override void Close()
	{
		base.Close();

		LoadGame_VersionSelection.selectedVersionSelection = null;
		selectedGame = null;
		// Rebuilding the world list picks up snapshots deleted while this box was open.
		loadGameBox.LoadInSavedGames();
	}

	public void Button_DeleteVersion()
	{
		if(LoadGame_VersionSelection.selectedVersionSelection != null)
		{
			deleteGameVersionBox.Open();
		}
	}

	public void Button_Close()
	{
		Close();
	}

	public void DeleteSelectedVersion()
	{
		if (LoadGame_VersionSelection.selectedVersionSelection != null)
		{
			string path = LoadGame_VersionSelection.selectedVersionSelection.gameFolderCon.gameDirectoryInfo.FullName;
			if (Directory.Exists(path))
			{
				// The slot is hidden rather than rebuilt, and clearing the selection disables the
				// load and delete buttons.
				Directory.Delete(path, recursive: true);
				LoadGame_VersionSelection.selectedVersionSelection.gameObject.SetActiveSafe(false);
				LoadGame_VersionSelection.selectedVersionSelection = null;
			}
		}
	}
}
