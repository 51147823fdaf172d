using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 * Translates the options of a settings dropdown. The options hold localisation terms in the
 * inspector; UpdateLocalization writes their translations in the current language.
 */
[RequireComponent(typeof(Dropdown))]
public class LocalizeDropdownDravelin : MonoBehaviour
{
	private readonly List<string> terms = new List<string>();
	private Dropdown dropdown;

	private void Awake()
	{
		dropdown = GetComponent<Dropdown>();
		foreach (Dropdown.OptionData option in dropdown.options)
		{
			terms.Add(option.text);
		}
	}

	public void UpdateLocalization()
	{
		if (dropdown == null)
		{
			Awake();
		}
		for (int i = 0; i < dropdown.options.Count && i < terms.Count; i++)
		{
			dropdown.options[i].text = Helper.GetTerm(terms[i]);
		}
		dropdown.RefreshShownValue();
	}
}
