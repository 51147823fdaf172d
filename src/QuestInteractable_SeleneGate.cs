/*
 * Shows a localized prompt while the player's ray is on the gate, until the gate reaches its
 * maximum state, and hides display texts when the ray leaves.
 */
using UnityEngine;

public class QuestInteractable_SeleneGate : QuestEventBase, IRaycastable
{
	private void OnInspectorGUILocalizationTerm()
	{
		GUILayout.Label("Term: " + Helper.GetTerm(localizationTerm), new GUILayoutOption[0]);
	}

	void IRaycastable.OnIsRayed()
	{
		// The display manager is fetched on first use, so either ray callback can be the first to
		// run.
		if (displayText == null)
		{
			displayText = ComponentManager<DisplayTextManager>.Value;
		}

		if (!IsAtMaxStateIndex)
		{
			string text = Helper.GetTerm(localizationTerm);
			// When the term has no translation, the raw term string is shown instead.
			if (text.IsNullOrEmpty())
			{
				text = localizationTerm;
			}
			displayText.ShowText(text, 0, true, 0);
		}
	}
	void IRaycastable.OnRayEnter()
	{
	}
	void IRaycastable.OnRayExit()
	{
		if (displayText == null)
		{
			displayText = ComponentManager<DisplayTextManager>.Value;
		}
		displayText.HideDisplayTexts(0);
	}

	[SerializeField]
	protected string localizationTerm = string.Empty;

	private DisplayTextManager displayText;
}
