using System;
using UnityEngine;

/*
 * Switches something on and off on a fixed cycle of a running time (the water's time, so every
 * player sees the same phase): active for activeDuration, then inactive for inactiveDuration.
 * Subclasses override ActivateInterval/DeActivateInterval, other scripts listen to the events.
 */
public class Intervaller : MonoBehaviour
{
	[SerializeField] private float activeDuration = 5f;
	[SerializeField] private float inactiveDuration = 5f;
	[SerializeField] private float timeOffset;

	public event Action OnIntervalActivate;
	public event Action OnIntervalDeactivate;

	private bool? isActive;

	public void DoUpdate(float time)
	{
		float cycle = activeDuration + inactiveDuration;
		if (cycle <= 0f)
		{
			return;
		}
		bool shouldBeActive = Mathf.Repeat(time + timeOffset, cycle) < activeDuration;
		if (isActive == shouldBeActive)
		{
			return;
		}
		isActive = shouldBeActive;
		if (shouldBeActive)
		{
			ActivateInterval();
		}
		else
		{
			DeActivateInterval();
		}
	}

	protected virtual void ActivateInterval()
	{
		OnIntervalActivate?.Invoke();
	}

	protected virtual void DeActivateInterval()
	{
		OnIntervalDeactivate?.Invoke();
	}
}
