/*
 * Drives one paint-type counter. Select shows "inventory/cost", using the disabled text color when
 * stock is short, fades the group when the cost is zero, and sets the animator's "Selected" flag
 * for any nonzero cost.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ColorCounter
{
	[Range(0f, 1f)]
	public float disabledAlpha = 0.2f;

	public Text text;

	public CanvasGroup canvasgroup;

	public Animator animator;

	public Color normalTextColor;

	public Color disabledTextColor;

	public void Select(int colorCost, int inventoryCount)
	{
		animator.SetBool("Selected", colorCost > 0);
		// With unlimited resources the count equals the cost, so a cost of 3 reads "3/3" in the
		// normal color.
		if (GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.unlimitedResources)
		{
			inventoryCount = colorCost;
		}
		if (colorCost == 0)
		{
			text.gameObject.SetActive(value: false);
			canvasgroup.alpha = disabledAlpha;
		}
		else
		{
			text.gameObject.SetActive(value: true);
			text.color = ((inventoryCount >= colorCost) ? normalTextColor : disabledTextColor);
			text.text = inventoryCount + "/" + colorCost;
			canvasgroup.alpha = 1f;
		}
	}
}
