/*
 * Confirmation dialog for deleting the save selected in LoadGameBox. Open puts the save's name
 * into a localized question and closes the load box. Both answers reopen it, and Yes deletes the
 * save first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeleteGameBox : MenuBox
{
	public override void Open()
	{
		base.Open();
		this.text_title.text = string.Concat(new string[]
		{
			Helper.GetTerm("Menu/DeleteWorldButton", false),
			" ",
			this.loadGameBox.selectedGame.text_GameName.text,
			" ",
			Helper.GetTerm("Menu/Permanently", false),
			"?"
		});
		this.loadGameBox.Close();
	}

	public void YesButton()
	{
		this.loadGameBox.DeleteSave();
		this.loadGameBox.Open();
		this.Close();
	}

	public void NoButton()
	{
		this.loadGameBox.Open();
		this.Close();
	}

	[SerializeField]
	private LoadGameBox loadGameBox;

	[SerializeField]
	private Text text_title;
}
