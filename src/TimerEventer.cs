using System;
using UnityEngine;

/*
 * Counts time up to a cooldown and then raises OnTimerReached. With endOnTrigger the count starts
 * over on the next update (a repeating timer); without it the count runs on past the cooldown, so
 * IsTimeBeyondCooldown stays true until ResetTimer.
 */
[Serializable]
public class TimerEventer
{
	[SerializeField] private float cooldown = 1f;
	[SerializeField] private float startTime;

	public Action OnTimerReached;

	private float timer;

	public TimerEventer()
	{
	}

	public TimerEventer(float cooldown, float startTime = 0f)
	{
		this.cooldown = cooldown;
		this.startTime = startTime;
		timer = startTime;
	}

	public void Initialize()
	{
		timer = startTime;
	}

	public void ResetTimer()
	{
		timer = 0f;
	}

	/// <summary>
	/// Advances the timer; true on the update in which the cooldown is reached.
	/// </summary>
	public bool DoUpdate(float deltaTime, bool endOnTrigger = true)
	{
		if (endOnTrigger && timer >= cooldown)
		{
			timer -= cooldown;
		}
		bool wasBeyond = timer >= cooldown;
		timer += deltaTime;
		if (wasBeyond || timer < cooldown)
		{
			return false;
		}
		OnTimerReached?.Invoke();
		return true;
	}

	public bool IsTimeBeyondCooldown()
	{
		return timer >= cooldown;
	}

	public float GetProgress()
	{
		return timer;
	}

	public void SetProgress(float progress)
	{
		timer = progress;
	}

	public float GetNormalizedProgress()
	{
		return cooldown > 0f ? Mathf.Clamp01(timer / cooldown) : 1f;
	}
}
