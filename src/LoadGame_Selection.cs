/*
 * One row in the load list. SetInfo fills it from a GameToFolderConnection and records how the
 * save's version compares with the running build. LoadGameBox reads IsSelectionLoadable and the
 * status string every frame to drive its buttons and text.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LoadGame_Selection : MonoBehaviour
{
	public enum SaveFileComparedToAppStatus
	{
		Same,
		Older,
		Newer,
		/// <summary>
		/// Unknown == Corrupt
		/// </summary>
		Unknown
	}

	public Text text_GameName;
	[SerializeField]
	private Text text_LastPlayed;
	[SerializeField]
	private Text text_GameMode;
	public Image image_selection;
	public Image image_error;

	[HideInInspector]
	public RGD_Game rgdGame;
	[HideInInspector]
	public DirectoryInfo directoryInfo;
	[HideInInspector]
	public DateTime lastPlayedDate;

	private static LoadGame_Selection selectedLoadGame;
	private static LoadGameBox loadGameBox;

	private SaveFileComparedToAppStatus saveFileComparedToAppStatus;

	public bool IsSelectionLoadable
	{
		// Only a save from a newer build or a missing RGD_Game blocks loading; older saves stay
		// loadable.
		get { return saveFileComparedToAppStatus != SaveFileComparedToAppStatus.Newer && !IsCorrupt;}
	}
	public bool IsCorrupt
	{
		get { return rgdGame == null; }
	}

	private void Awake()
	{
		// The box is static and is found once, by the first row to wake.
		if (loadGameBox == null)
		{
			loadGameBox = GetComponentInParent<LoadGameBox>();
		}
	}

	public void OnSelected()
	{
		loadGameBox.Button_SelectLoad(this);
		if (selectedLoadGame != null)
		{
			selectedLoadGame.image_selection.gameObject.SetActive(value: false);
		}
		selectedLoadGame = this;
		image_selection.gameObject.SetActive(value: true);
	}

	public void SetInfo(GameToFolderConnection con)
	{
		bool isCorrupt = con.rgdGame == null;
		
		if (!isCorrupt)
		{
			// The folder name overrides the name stored in the save, so renaming the folder
			// renames the world.
			con.rgdGame.name = con.directoryInfo.Name;

			saveFileComparedToAppStatus = GetSaveFileAppStatusFromSave(con.rgdGame);

			text_GameMode.text = Helper.GetTerm("Difficulty/" + con.rgdGame.mode.ToString());

			lastPlayedDate = new DateTime(con.rgdGame.lastPlayedDateTicks);
			text_LastPlayed.text = lastPlayedDate.ToString("yyyy/MM/dd H:mm");
		}
		else
		{
			saveFileComparedToAppStatus = SaveFileComparedToAppStatus.Unknown;
			text_GameMode.text = "-";

			// A readable backup folder name leaves lastPlayedDate holding the parsed date. An
			// unreadable one resets it to MinValue, and with no backup folder it keeps its
			// previous value. The text shows a dash in every case.
			if(con.gameDirectoryInfo != null && !SaveAndLoad.ConvertBackupFolderNameToDateTime(con.gameDirectoryInfo.Name, out lastPlayedDate))
			{
				lastPlayedDate = DateTime.MinValue;
				text_LastPlayed.text = "-";
			}
			else
			{
				text_LastPlayed.text = "-";
			}
		}
		image_error.gameObject.SetActiveSafe(isCorrupt);
		directoryInfo = con.directoryInfo;
		rgdGame = con.rgdGame;
		text_GameName.text = con.directoryInfo.Name;
	}

	public SaveFileComparedToAppStatus GetSaveFileAppStatusFromSave(RGD_Game rgdGame)
	{
		SaveFileComparedToAppStatus result;

		// Equality compares as int and ordering as uint. With build 100 and a save from 120 the
		// result is Newer, and the row cannot be loaded.
		if (Settings.AppBuildID == (int) rgdGame.versionNumber)
		{
			result = SaveFileComparedToAppStatus.Same;
		}
		else if ((uint)Settings.AppBuildID < rgdGame.versionNumber)
		{
			result = SaveFileComparedToAppStatus.Newer;
		}
		else
		{
			result = SaveFileComparedToAppStatus.Older;
		}

		return result;
	}

	public string GetSaveFileStatusStringFromSave()
	{
		switch (saveFileComparedToAppStatus)
		{
			case SaveFileComparedToAppStatus.Same:
				return "";
			case SaveFileComparedToAppStatus.Newer:
				return Helper.GetTerm("Game/VersionOutdated");
			case SaveFileComparedToAppStatus.Older:
				return "";
			default:
				return "";
		}
	}
}
