/*
 * A button in the paint menu's list of recently used paint: it keeps the two colours and the
 * pattern and shows them (ColorMenu picks them again when it is pressed).
 */
using UnityEngine;
using UnityEngine.UI;

public class PrevColorButton : MonoBehaviour
{
	public Image primaryImage;
	public Image secondaryImage;
	public Image patternImage;

	[HideInInspector]
	public SO_ColorValue primaryColor;
	[HideInInspector]
	public SO_ColorValue secondaryColor;
	[HideInInspector]
	public SO_Pattern pattern;

	public void SetColors(SO_ColorValue primary, SO_ColorValue secondary, SO_Pattern pattern)
	{
		primaryColor = primary;
		secondaryColor = secondary;
		this.pattern = pattern;
		if (primaryImage != null && primary != null)
		{
			primaryImage.color = primary.buttonColor;
		}
		if (secondaryImage != null && secondary != null)
		{
			secondaryImage.color = secondary.buttonColor;
		}
		if (patternImage != null)
		{
			patternImage.sprite = pattern != null ? pattern.buttonSprite : null;
			patternImage.enabled = pattern != null;
		}
	}
}
