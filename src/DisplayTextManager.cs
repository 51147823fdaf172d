using UnityEngine;

/*
 * The interaction prompts of the HUD. Each DisplayText is a row; a caller writes its prompt into a
 * row (index) and, with hideOthers, clears the other rows first. Every row is hidden again by
 * HideDisplayTexts, which callers do when the player looks away.
 */
public class DisplayTextManager : MonoBehaviour
{
	[SerializeField] private DisplayText[] displayTexts = new DisplayText[0];

	private void Awake()
	{
		ComponentManager<DisplayTextManager>.Value = this;
		HideDisplayTexts();
	}

	public void ShowText(string text)
	{
		ShowText(text, KeyCode.None);
	}

	public void ShowText(string text, int index, bool hideOthers = false, int iconIndex = 0)
	{
		ShowText(text, KeyCode.None, index, iconIndex, hideOthers);
	}

	public void ShowText(string text, KeyCode key, int index = 0, int iconIndex = 0, bool hideOthers = false)
	{
		if (hideOthers)
		{
			HideDisplayTexts();
		}
		if (index >= 0 && index < displayTexts.Length && displayTexts[index] != null)
		{
			displayTexts[index].Show(text, key, iconIndex);
		}
	}

	public void HideDisplayTexts(int index)
	{
		if (index >= 0 && index < displayTexts.Length && displayTexts[index] != null)
		{
			displayTexts[index].Hide();
		}
	}

	public void HideDisplayTexts()
	{
		foreach (DisplayText displayText in displayTexts)
		{
			if (displayText != null)
			{
				displayText.Hide();
			}
		}
	}
}
