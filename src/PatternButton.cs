/*
 * One button in the pattern list. The static CurrentButton is the selected pattern for all
 * instances: clicking makes this button current and deselects the previous one. Hovering shows the
 * selected image, and pointer exit or disable hides it again unless this is the current button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PatternButton : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	public static PatternButton CurrentButton;

	[SerializeField]
	private Image patternImage;

	[SerializeField]
	private GameObject selectedImage;

	[HideInInspector]
	public SO_Pattern pattern;

	private void OnDisable()
	{
		if (CurrentButton != this)
		{
			SetSelectedState(state: false);
		}
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		OnClick();
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		if (CurrentButton != this)
		{
			SetSelectedState(state: false);
		}
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		SetSelectedState(state: true);
	}

	public void OnClick()
	{
		if (CurrentButton != null && CurrentButton != this)
		{
			CurrentButton.SetSelectedState(state: false);
		}
		CurrentButton = this;
		CurrentButton.SetSelectedState(state: true);
	}

	/// <summary>
	/// The pattern must not be null, since its sprite is read right away.
	/// </summary>
	public void AttachPattern(SO_Pattern pattern)
	{
		this.pattern = pattern;
		patternImage.sprite = pattern.buttonSprite;
	}

	public void SetSelectedState(bool state)
	{
		selectedImage.SetActiveSafe(state);
	}
}
