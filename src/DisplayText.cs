using TMPro;
using UnityEngine;

/*
 * One prompt line of the HUD: a text, the key to press and the icon beside the key
 * (iconIndex picks which of the icons shows).
 */
public class DisplayText : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI text;
	[SerializeField] private GameObject keyParent;
	[SerializeField] private TextMeshProUGUI keyText;
	[SerializeField] private GameObject[] keyIcons = new GameObject[0];

	public void Show(string displayText, KeyCode key, int iconIndex)
	{
		gameObject.SetActiveSafe(true);
		if (text != null)
		{
			text.text = displayText;
		}
		keyParent.SetActiveSafe(key != KeyCode.None);
		if (keyText != null)
		{
			keyText.text = key.ToShortString();
		}
		for (int i = 0; i < keyIcons.Length; i++)
		{
			keyIcons[i].SetActiveSafe(key != KeyCode.None && i == iconIndex);
		}
	}

	public void Hide()
	{
		gameObject.SetActiveSafe(false);
	}
}
