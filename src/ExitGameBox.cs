/*
 * Exit confirmation: Yes calls ExitApplication on the parent StartMenuScreen found in Awake, and
 * No closes the box.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExitGameBox : MenuBox
{
	private void Awake()
	{
		this.menuScreen = base.GetComponentInParent<StartMenuScreen>();
	}

	public void Button_ExitYes()
	{
		this.menuScreen.ExitApplication();
	}

	public void Button_ExitNo()
	{
		this.Close();
	}

	private StartMenuScreen menuScreen;
}
