/*
 * Labels each character tab with the display name of the character whose index matches the tab's
 * tabIndex. Tabs with no matching character keep their current text.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabGroup_Characters : TabGroup
{
	private void Start()
	{
		List<SO_Character> sO_Characters = CharacterManager.SO_Characters;
		TabButton[] array = tabButtons;
		foreach (TabButton tabButton in array)
		{
			foreach (SO_Character item in sO_Characters)
			{
				if (item.index == tabButton.tabIndex)
				{
					tabButton.text.text = item.displayName;
					break;
				}
			}
		}
	}
}
