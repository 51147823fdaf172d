/*
 * Keeps one TabButton selected among its child buttons and shows only that button's tab object.
 * The buttons are gathered once in Awake, which can also open a starting tab. Re-enabling the
 * group force-reopens the current tab so its visuals are applied again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TabGroup : MonoBehaviour
{
	public Action OnNewTabOpen;

	[SerializeField]
	private bool setTabAtStart;

	[SerializeField]
	private int startingTabIndex;

	[HideInInspector]
	public TabButton[] tabButtons;

	private TabButton selectedTabButton;

	public TabButton SelectedTabButton
	{
		get
		{
			return selectedTabButton;
		}
		// Assignment goes through OpenTab rather than setting the field. If several buttons share
		// one Tab, the last one in child order ends up selected.
		set
		{
			OpenTab(value.Tab);
		}
	}

	private void Awake()
	{
		tabButtons = GetComponentsInChildren<TabButton>();
		if (setTabAtStart && startingTabIndex >= 0 && startingTabIndex < tabButtons.Length)
		{
			SelectTab(startingTabIndex);
		}
	}

	private void OnEnable()
	{
		if (selectedTabButton != null)
		{
			OpenTab(selectedTabButton.Tab, forceOpen: true);
		}
	}

	public void OpenTab(GameObject tab, bool forceOpen = false)
	{
		if (!forceOpen && SelectedTabButton != null && SelectedTabButton.Tab == tab)
		{
			return;
		}
		TabButton[] array = tabButtons;
		foreach (TabButton tabButton in array)
		{
			if (tabButton.Tab == tab)
			{
				if (tabButton.Tab != null)
				{
					tabButton.Tab.SetActive(value: true);
				}
				tabButton.OnPointerEnter();
				selectedTabButton = tabButton;
				OnNewTabOpen?.Invoke();
			}
			else if (tabButton.Tab != null)
			{
				tabButton.Tab.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Matches on tabIndex, not array position; the first button with that index wins.
	/// </summary>
	public void SelectTab(int tabButtonIndex)
	{
		for (int i = 0; i < tabButtons.Length; i++)
		{
			if (tabButtons[i].tabIndex == tabButtonIndex)
			{
				OpenTab(tabButtons[i].Tab);
				break;
			}
		}
	}
}
