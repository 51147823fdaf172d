/*
 * Builds and runs a pie-shaped color wheel: one ring of ColorButtons for each colorLayerParents
 * entry, each ring split into pieSliceCount slices. It keeps the selected button and color value
 * and raises OnPickColor whenever a button is clicked. The static Colors array is loaded from the
 * "Colors" resources on first need and shared by every picker. Selection always goes through
 * OnButtonClick, either from a ColorButton click or from SelectButtonFromColor, which simulates
 * one. OnValidate keeps the slice and ring data in shape with the wheel, and Odin_CreateButtons
 * rebuilds the buttons from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour
{
	public Action OnPickColor;

	public static SO_ColorValue[] Colors;

	[SerializeField]
	private int pieSliceCount = 8;

	[SerializeField]
	private List<ColorCollection> colorCollections = new List<ColorCollection>();

	[Header("Color buttons")]
	[SerializeField]
	private List<ColorButton> colorButtons = new List<ColorButton>();

	[SerializeField]
	private ColorButton colorButtonObject;

	[SerializeField]
	private RectTransform[] colorLayerParents;

	public SO_ColorValue SelectedColorValue { get; private set; }

	public ColorButton SelectedColorButton { get; private set; }

	private void Awake()
	{
		if (Colors == null || Colors.Length == 0)
		{
			Colors = Resources.LoadAll<SO_ColorValue>("Colors");
		}
		// Setting Colors[0] first keeps SelectedColorValue non-null even if no button holds index
		// 0. This needs at least one color asset.
		SelectedColorValue = Colors[0];
		SelectButtonFromColor(GetColorFromUniqueIndex(0u));
	}

	/// <summary>
	/// Trims or pads the slices to pieSliceCount, and each slice's colors to the ring count.
	/// </summary>
	private void OnValidate()
	{
		while (colorCollections.Count > pieSliceCount)
		{
			colorCollections.RemoveAt(colorCollections.Count - 1);
		}
		while (colorCollections.Count < pieSliceCount)
		{
			colorCollections.Add(new ColorCollection());
		}
		for (int i = 0; i < colorCollections.Count; i++)
		{
			if (colorCollections[i].name == string.Empty)
			{
				colorCollections[i].name = "No name";
			}
			List<SO_ColorValue> colorValues = colorCollections[i].colorValues;
			while (colorValues.Count > colorLayerParents.Length)
			{
				colorValues.RemoveAt(colorValues.Count - 1);
			}
			while (colorValues.Count < colorLayerParents.Length)
			{
				colorValues.Add(new SO_ColorValue());
			}
		}
	}

	private void Odin_CreateButtons()
	{
		for (int i = 0; i < colorLayerParents.Length; i++)
		{
			RectTransform obj = colorLayerParents[i];
			int childCount = obj.childCount;
			// GetChild(0) is used each time because DestroyImmediate shifts the remaining children
			// down.
			for (int j = 0; j < childCount; j++)
			{
				UnityEngine.Object.DestroyImmediate(obj.GetChild(0).gameObject);
			}
		}
		InitializeButtons();
		colorButtons.Clear();
		// The list is rebuilt from the hierarchy, including inactive buttons, replacing the
		// entries InitializeButtons just added.
		colorButtons = GetComponentsInChildren<ColorButton>(includeInactive: true).ToList();
	}

	/// <summary>
	/// Linear search over the shared array; returns null if no color has the index.
	/// </summary>
	public static SO_ColorValue GetColorFromUniqueIndex(uint uniqueColorIndex)
	{
		if (Colors == null || Colors.Length == 0)
		{
			Colors = Resources.LoadAll<SO_ColorValue>("Colors");
		}
		for (int i = 0; i < Colors.Length; i++)
		{
			if (Colors[i].uniqueColorIndex == uniqueColorIndex)
			{
				return Colors[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Buttons without a color value are ignored. Clicking the selected button again keeps its
	/// highlight and still raises OnPickColor.
	/// </summary>
	public void OnButtonClick(ColorButton colorButton)
	{
		if (colorButton.colorValues == null)
		{
			return;
		}
		if (SelectedColorButton != null && SelectedColorButton != colorButton)
		{
			SelectedColorButton.SetSelectedState(state: false);
		}
		SelectedColorButton = colorButton;
		SelectedColorValue = colorButton.colorValues;
		if (OnPickColor != null)
		{
			OnPickColor();
		}
	}

	/// <summary>
	/// Attaches this picker before simulating a click on the first matching live button. With no
	/// match the selection is unchanged.
	/// </summary>
	public void SelectButtonFromColor(SO_ColorValue colorValue)
	{
		foreach (ColorButton colorButton in colorButtons)
		{
			if ((bool)colorButton && colorButton.colorValues == colorValue)
			{
				colorButton.AttachColorPicker(this);
				colorButton.OnPointerClick();
				break;
			}
		}
	}

	/// <summary>
	/// For 8 slices each button is filled to 0.125 and slice 3 is turned 135 degrees; ring i takes
	/// the color at index i of the slice.
	/// </summary>
	private void InitializeButtons()
	{
		for (int i = 0; i < colorLayerParents.Length; i++)
		{
			int num = 0;
			while (num < pieSliceCount)
			{
				RectTransform parent = colorLayerParents[i];
				ColorButton colorButton = UnityEngine.Object.Instantiate(colorButtonObject, parent);
				colorButton.transform.GetComponent<Image>().fillAmount = 1f / (float)pieSliceCount;
				// Each order from 0 to pieSliceCount - 1 must exist, since a missing one makes
				// Find return null.
				ColorCollection colorCollection = colorCollections.Find((ColorCollection c) => c.order == num);
				if (colorCollection.colorValues[i] != null)
				{
					colorButton.transform.GetComponent<Image>().color = colorCollection.colorValues[i].buttonColor;
				}
				Vector3 localEulerAngles = colorButton.transform.localEulerAngles;
				localEulerAngles.z = (float)num * (360f / (float)pieSliceCount);
				colorButton.transform.localEulerAngles = localEulerAngles;
				colorButton.colorValues = colorCollection.colorValues[i];
				colorButtons.Add(colorButton);
				num++;
			}
		}
		foreach (ColorButton colorButton2 in colorButtons)
		{
			colorButton2.AttachColorPicker(this);
		}
	}
}
