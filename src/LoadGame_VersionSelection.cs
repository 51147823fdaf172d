/*
 * One slot in the version list. It shows a snapshot's date or an error mark, and holds the single
 * static selection that LoadGameBox and the version box read.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadGame_VersionSelection : MonoBehaviour
{
	public Image image_selection;
	public Image image_error;
	public Text text_LastPlayed;
	[HideInInspector]
	public GameToFolderConnection gameFolderCon;

	public static LoadGame_VersionSelection selectedVersionSelection;

	public void OnSelected()
	{
		if (selectedVersionSelection != null)
		{
			// Only one slot is highlighted, so the previous one is switched off first.
			selectedVersionSelection.image_selection.gameObject.SetActiveSafe(false);
		}

		selectedVersionSelection = this;
		selectedVersionSelection.image_selection.gameObject.SetActiveSafe(true);
	}

	public void SetInfo(GameToFolderConnection gameFolderCon)
	{
		this.gameFolderCon = gameFolderCon;

		bool isCorrupt = gameFolderCon == null || gameFolderCon.rgdGame == null;
		if (!isCorrupt)
		{
			System.DateTime saveDateTime = new System.DateTime(gameFolderCon.rgdGame.lastPlayedDateTicks);
			text_LastPlayed.text = saveDateTime.ToString("yyyy/MM/dd H:mm");
		}
		else
		{
			text_LastPlayed.text = "Error";

			// For a corrupt snapshot, the folder name's date, when readable, is put in front of
			// Error.
			if (gameFolderCon != null && SaveAndLoad.ConvertBackupFolderNameToDateTime(gameFolderCon.gameDirectoryInfo.Name, out System.DateTime result))
			{
				text_LastPlayed.text = $"{result.ToString("yyyy/MM/dd H:mm")} Error";
			}
		}
		image_error.gameObject.SetActiveSafe(isCorrupt);
	}
}
