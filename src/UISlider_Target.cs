/*
 * A UISlider with a second, optional target slider that SetTargetValue updates without any text.
 */
using UnityEngine.UI;
using UnityEngine;

public class UISlider_Target : UISlider
{
	[SerializeField]
	private Slider targetSliderComponent;

	public void SetTargetValue(float sliderValue)
	{
		if (!(targetSliderComponent == null))
		{
			SetSliderValue(targetSliderComponent, sliderValue);
		}
	}
}
