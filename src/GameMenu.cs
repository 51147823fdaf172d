using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/*
 * One menu of the game canvas: the objects CanvasHelper shows while the menu is open. Other scripts
 * add their own panels (the player inventory joins the Inventory menu); onOpen is what the menu's
 * script does as the menu opens (DeathMenu.MenuOpen).
 */
[Serializable]
public class GameMenu
{
	public MenuType menuType;
	public List<GameObject> menuObjects = new List<GameObject>();
	public UnityEvent onOpen = new UnityEvent();

	public void SetOpen(bool open)
	{
		foreach (GameObject menuObject in menuObjects)
		{
			menuObject.SetActiveSafe(open);
		}
		if (open)
		{
			onOpen.Invoke();
		}
	}
}
