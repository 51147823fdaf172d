/*
 * Base timed effect on a player or enemy, driven by a BuffManager. Applying it records the manager
 * and asset and, for the local player only, shows a UI timer and adds movement, invulnerability,
 * death-prevention and oxygen changes; removal reverses them. The manager calls UpdateTimer every
 * update and drops the buff once that returns false. Subclasses add per-update behaviour through
 * UpdateBuff.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Buff
{
	[SerializeField]
	protected SO_Buff buffAsset;

	protected BuffManager buffManager;

	private float durationTimer;

	private BuffDisplayObject buffDisplayObject;

	public SO_Buff Asset => buffAsset;

	/// <summary>
	/// Elapsed fraction of the duration: 3 seconds into a 10-second buff gives 0.3.
	/// </summary>
	public float NormalizedTimer => durationTimer / buffAsset.BuffDuration;

	public virtual void OnBuffApplied(BuffManager buffmanager, SO_Buff buffAsset)
	{
		buffManager = buffmanager;
		this.buffAsset = buffAsset;
		PlayerBuffManager playerBuffManager = buffmanager as PlayerBuffManager;
		// Enemy managers and remote players only get the manager and asset recorded; every stat
		// change below happens on the local player's machine.
		if (!(playerBuffManager != null) || !playerBuffManager.player.IsLocalPlayer)
		{
			return;
		}
		if (buffAsset.BuffDisplayType != 0)
		{
			// Stays null when no display is made, and RefreshBuffUI and OnBuffRemoved check for
			// that before using it.
			buffDisplayObject = ComponentManager<BuffDisplayer>.Value.DisplayBuff(buffAsset.BuffDisplayType, buffAsset.BuffDuration, 0f);
		}
		if (buffAsset.ModifyMovementSpeed)
		{
			playerBuffManager.player.PersonController.GroundVelocityModifier += buffAsset.GroundMovementModifier;
			playerBuffManager.player.PersonController.WaterVelocityModifier += buffAsset.WaterMovementModifier;
		}
		if (buffAsset.ApplyInvurnerability)
		{
			playerBuffManager.player.Stats.IsInvurnerable = true;
		}
		if (buffAsset.ApplyDeathPrevention)
		{
			playerBuffManager.player.Stats.hasDeathPrevention = true;
		}
		if (buffAsset.ModifyOxygen)
		{
			float oxygenLostPerSecond = playerBuffManager.player.Stats.stat_oxygen.GetOxygenLostPerSecond();
			// The rate is multiplied here and divided by the same modifier on removal: a loss of 1
			// per second with modifier 0.5 becomes 0.5, then goes back to 1.
			playerBuffManager.player.Stats.stat_oxygen.SetOxygenLostPerSecond(oxygenLostPerSecond * buffAsset.OxygenModifier);
		}
	}

	public virtual void OnBuffRemoved(BuffManager buffmanager)
	{
		PlayerBuffManager playerBuffManager = buffmanager as PlayerBuffManager;
		if (!(playerBuffManager != null))
		{
			return;
		}
		// The display is expired for any player manager, but it only exists for the local player,
		// because OnBuffApplied creates it only there.
		if (buffAsset.BuffDisplayType != 0 && buffDisplayObject != null)
		{
			buffDisplayObject.Expire();
		}
		if (playerBuffManager.player.IsLocalPlayer)
		{
			if (buffAsset.ModifyMovementSpeed)
			{
				playerBuffManager.player.PersonController.GroundVelocityModifier -= buffAsset.GroundMovementModifier;
				playerBuffManager.player.PersonController.WaterVelocityModifier -= buffAsset.WaterMovementModifier;
			}
			if (buffAsset.ApplyInvurnerability)
			{
				playerBuffManager.player.Stats.IsInvurnerable = false;
			}
			if (buffAsset.ApplyDeathPrevention)
			{
				playerBuffManager.player.Stats.hasDeathPrevention = false;
			}
			if (buffAsset.ModifyOxygen)
			{
				float oxygenLostPerSecond = playerBuffManager.player.Stats.stat_oxygen.GetOxygenLostPerSecond();
				playerBuffManager.player.Stats.stat_oxygen.SetOxygenLostPerSecond(oxygenLostPerSecond / buffAsset.OxygenModifier);
			}
		}
	}

	public virtual void UpdateBuff(BuffUpdateResult result)
	{
	}

	public bool UpdateTimer()
	{
		durationTimer += Time.deltaTime;
		// The 0.1 second margin keeps the buff alive slightly past its nominal duration.
		return durationTimer < buffAsset.BuffDuration + 0.1f;
	}

	public void ResetDuration()
	{
		durationTimer = 0f;
		RefreshBuffUI();
	}

	public void SetDurationComplete()
	{
		// 0.15 is past the 0.1 margin in UpdateTimer, and the timer only grows, so the next
		// UpdateTimer returns false and the manager removes the buff. With duration 10, the timer
		// becomes 10.15, which is not below 10.1.
		durationTimer = buffAsset.BuffDuration + 0.15f;
		RefreshBuffUI();
	}

	public void SetNormalizedTimer(float normalizedTime)
	{
		// Restores a saved fraction, clamped to 0–1, so 1.4 on a 10-second buff gives 10 seconds.
		durationTimer = buffAsset.BuffDuration * Mathf.Clamp01(normalizedTime);
		RefreshBuffUI();
	}

	private void RefreshBuffUI()
	{
		if (buffAsset.BuffDisplayType != 0 && buffDisplayObject != null)
		{
			buffDisplayObject.SetNewDurationAndProgress(buffAsset.BuffDuration, durationTimer);
		}
	}
}
