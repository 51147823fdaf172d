/*
 * Hides the slider's fill graphic whenever the normalized value is zero, so an empty slider shows
 * no sliver of fill. It checks once in Awake and again on every value change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderFillHelper : MonoBehaviour
{
	private void Awake()
	{
		Slider component = GetComponent<Slider>();
		if (component != null)
		{
			component.onValueChanged.AddListener(delegate
			{
				UpdateSlider(component);
			});
			UpdateSlider(component);
		}
	}

	private void UpdateSlider(Slider slider)
	{
		if (slider != null)
		{
			slider.fillRect.gameObject.SetActiveSafe(slider.normalizedValue > 0f);
		}
	}
}
