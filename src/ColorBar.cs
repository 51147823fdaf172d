/*
 * Eases a fill image toward a target value and keeps a "cost/amount" label at the top edge of the
 * fill. Set stops any running animation before starting a new one, so only one coroutine moves the
 * bar at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ColorBar : MonoBehaviour
{
	[SerializeField]
	private Image image;

	[SerializeField]
	private Text costText;

	[SerializeField]
	private float barHeight;

	public void Set(float value, int amountOfColor, int costAmount)
	{
		costText.text = costAmount + "/" + amountOfColor;
		StopAllCoroutines();
		StartCoroutine(FillBar(value));
	}

	private IEnumerator FillBar(float value)
	{
		float distanceToTarget = Mathf.Abs(image.fillAmount - value);
		while (distanceToTarget > 0.01f)
		{
			// Each frame closes a share of the remaining gap set by deltaTime times 7.5; within
			// 0.01 of the target the loop stops and the value snaps.
			image.fillAmount = Mathf.Lerp(image.fillAmount, value, Time.deltaTime * 7.5f);
			distanceToTarget = Mathf.Abs(image.fillAmount - value);
			Vector3 localPosition = costText.rectTransform.localPosition;
			// With barHeight 100, a fill of 0.5 puts the label at y 0, and a full bar puts it at y
			// 50.
			localPosition.y = barHeight * image.fillAmount - barHeight / 2f;
			costText.rectTransform.localPosition = localPosition;
			yield return null;
		}
		image.fillAmount = value;
	}
}
