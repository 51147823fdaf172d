/*
 * Shows a buff's remaining time as a radial mask that drains each frame and fires OnTimerExpire
 * once when time runs out. StartTimer sets the timer, icon and color and clears the expired flag.
 * Update advances progress. SetNewDurationAndProgress rescales a running timer. Expire ends the
 * timer only once, guarded by isExpired.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class BuffDisplayObject : MonoBehaviour
{
	public System.Action OnTimerExpire;
	[SerializeField] private Image maskRadialImage = null;
	[SerializeField] private Image radialImage = null;
	[SerializeField] private Image centerImage = null;

	public BuffDisplayType type;
	private float duration;
	private float progress;
	[HideInInspector] public bool isExpired = false;

	private void Update()
	{
		if (isExpired)
			return;

		progress += Time.deltaTime;
		// The mask shows the fraction of time left. With duration 10 and progress 2.5, the fill is
		// 1 - 0.25 = 0.75, and it stays at 0 once progress passes duration.
		maskRadialImage.fillAmount = 1 - Mathf.Clamp01(progress / duration);

		if (progress >= duration)
		{
			Expire();
		}
	}

	public void StartTimer(float duration, float progress, BuffDisplayType type, Sprite icon, Color color)
	{
		this.duration = duration;
		this.progress = progress;
		this.type = type;
		centerImage.sprite = icon;
		radialImage.color = color;
		maskRadialImage.fillAmount = 1 - Mathf.Clamp01(progress / duration);

		isExpired = false;
	}

	public void SetNewDurationAndProgress(float duration, float progress)
	{
		if (isExpired)
			return;

		this.duration = duration;
		this.progress = progress;
		maskRadialImage.fillAmount = 1 - Mathf.Clamp01(progress / duration);
	}

	public void Expire()
	{
		if (!isExpired)
		{
			maskRadialImage.fillAmount = 0;
			OnTimerExpire.CallSafe();
			isExpired = true;
		}
	}
}
