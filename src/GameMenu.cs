using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * One menu of the game canvas: the objects CanvasHelper shows while the menu is open. Other scripts
 * add their own panels (the player inventory joins the Inventory menu).
 */
[Serializable]
public class GameMenu
{
	public MenuType menuType;
	public List<GameObject> menuObjects = new List<GameObject>();

	public void SetOpen(bool open)
	{
		foreach (GameObject menuObject in menuObjects)
		{
			menuObject.SetActiveSafe(open);
		}
	}
}
