/*
 * Wraps a Unity Slider and can mirror its value into a text label. Awake disables the component
 * when text updating is off or no label is set, and OnEnable re-enables it under the opposite
 * condition, so Update runs only when there is text to write. SetValue changes the slider only
 * when the value differs. It writes text through SetText, which skips null or empty strings and
 * labels that already match.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISlider : MonoBehaviour
{
	[SerializeField]
	private bool updateText;

	[SerializeField]
	private bool showPercent;

	[SerializeField]
	private int decimalCount;

	[SerializeField]
	protected Slider sliderComponent;

	[SerializeField]
	private Text sliderTextComponent;

	private string format;

	public float NormalizedValue => sliderComponent.normalizedValue;

	public float Value => sliderComponent.value;

	public float MaxValue => sliderComponent.maxValue;

	public Slider.SliderEvent SliderEvent => sliderComponent.onValueChanged;

	protected virtual void Awake()
	{
		// For example, decimalCount 1 gives "F1", so a normalized value of 0.256 shows as "25.6%"
		// in percent mode.
		format = "F" + decimalCount;
		if (!updateText || sliderTextComponent == null)
		{
			base.enabled = false;
		}
	}

	protected virtual void OnEnable()
	{
		if (updateText && sliderTextComponent != null)
		{
			base.enabled = true;
		}
	}

	protected virtual void Update()
	{
		if (!base.gameObject.activeInHierarchy)
		{
			base.enabled = false;
		}
		SetText(sliderTextComponent, showPercent ? ((NormalizedValue * 100f).ToString(format) + "%") : Value.ToString(format));
	}

	public void SetValue(float sliderValue, string sliderText = "")
	{
		SetSliderValue(sliderComponent, sliderValue, sliderTextComponent, sliderText);
	}

	public void SetValue(float sliderValue)
	{
		SetSliderValue(sliderComponent, sliderValue);
	}

	protected void SetSliderValue(Slider sliderComponent, float sliderValue, Text textComponent = null, string sliderText = "")
	{
		if (!(sliderComponent == null) && sliderComponent.value != sliderValue)
		{
			sliderComponent.value = sliderValue;
			SetText(textComponent, sliderText);
		}
	}

	private void SetText(Text textComponent, string text)
	{
		if (textComponent != null && !string.IsNullOrEmpty(text) && !text.Equals(textComponent.text))
		{
			textComponent.text = text;
		}
	}
}
