/*
 * Confirmation dialog for deleting the save version chosen in the static
 * LoadGame_VersionSelection.selectedVersionSelection, shown by its last-played text. Yes has
 * LoadGameVersionControlBox delete it, and both answers close the dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeleteGameVersionBox : MenuBox
{
	public override void Open()
	{
		base.Open();
		this.text_title.text = string.Concat(new string[]
		{
			Helper.GetTerm("Menu/DeleteWorldButton", false),
			" ",
			LoadGame_VersionSelection.selectedVersionSelection.text_LastPlayed.text,
			" ",
			Helper.GetTerm("Menu/Permanently", false),
			"?"
		});
	}

	public void YesButton()
	{
		this.loadGameVersionBox.DeleteSelectedVersion();
		this.Close();
	}

	public void NoButton()
	{
		this.Close();
	}

	[SerializeField]
	private LoadGameVersionControlBox loadGameVersionBox;

	[SerializeField]
	private Text text_title;
}
