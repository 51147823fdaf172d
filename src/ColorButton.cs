/*
 * A swatch in a ColorPicker wheel. Hovering highlights it, clicking tells the picker to select it,
 * and the highlight stays only while it is the picker's SelectedColorButton. If AttachColorPicker
 * was never called, the picker is found lazily in the parents.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorButton : MonoBehaviour
{
	public SO_ColorValue colorValues;

	[SerializeField]
	private Image invertImage;

	[SerializeField]
	private Button button;

	private ColorPicker colorPicker;

	/// <summary>
	/// Clears the hover highlight on non-selected buttons when the menu hides, so no stray
	/// highlight shows on reopen.
	/// </summary>
	private void OnDisable()
	{
		if (colorPicker != null && colorPicker.SelectedColorButton != this)
		{
			SetSelectedState(state: false);
		}
	}

	public void AttachColorPicker(ColorPicker colorPicker)
	{
		this.colorPicker = colorPicker;
	}

	public void OnPointerEnter()
	{
		if (colorPicker == null)
		{
			colorPicker = GetComponentInParent<ColorPicker>();
		}
		SetSelectedState(state: true);
	}

	public void OnPointerClick()
	{
		if (colorPicker == null)
		{
			colorPicker = GetComponentInParent<ColorPicker>();
		}
		// The picker deselects the previous button first, and then this one is highlighted.
		colorPicker.OnButtonClick(this);
		SetSelectedState(state: true);
	}

	public void OnPointerExit()
	{
		if (colorPicker == null)
		{
			colorPicker = GetComponentInParent<ColorPicker>();
		}
		if (colorPicker.SelectedColorButton != this)
		{
			SetSelectedState(state: false);
		}
	}

	/// <summary>
	/// When selected, the invert image is shown in the button's color and the button graphic turns
	/// white; when deselected, the button color is restored.
	/// </summary>
	public void SetSelectedState(bool state)
	{
		if (!state)
		{
			invertImage.gameObject.SetActive(value: false);
			button.targetGraphic.color = colorValues.buttonColor;
		}
		else
		{
			invertImage.gameObject.SetActive(value: true);
			invertImage.color = colorValues.buttonColor;
			button.targetGraphic.color = Color.white;
		}
	}
}
