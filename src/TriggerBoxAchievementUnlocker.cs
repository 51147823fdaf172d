/*
 * Every frame, checks each trigger box for a local or remote player and records a visit as one bit
 * in a 64-bit mask. Nothing here clears a bit, so visits add up over time. GetSave stores the mask
 * and Restore reloads it. When the number of set bits reaches the number of boxes, the achievement
 * unlocks.
 */
using UnityEngine;

public class TriggerBoxAchievementUnlocker : LandmarkItem
{
	public AchievementType achievementType;

	public BoxCollider[] triggers;

	public ulong triggersHitFlags;

	private int lastSetBits;

	private void Start()
	{
		// Each box uses one bit of the ulong mask, so 64 boxes is the limit.
		if (triggers.Length > 64)
		{
			Debug.LogError($"Too many triggers in {this}! Max 64 allowed", gameObject);
		}
	}

	private void Update()
	{
		int setBits = 0;
		for (int i = 0; i < triggers.Length; i++)
		{
			// The test uses the collider's world-space centre and half its size as extents.
			// Trigger colliders are ignored, so only solid player colliders count.
			if (Physics.CheckBox(triggers[i].transform.TransformPoint(triggers[i].center), triggers[i].size / 2f, triggers[i].transform.rotation, (int)LayerMasks.MASK_Players | (int)LayerMasks.MASK_RemotePlayer, QueryTriggerInteraction.Ignore))
			{
				SetBit(ref triggersHitFlags, i, value: true);
			}
			if (BitIsSet(triggersHitFlags, i))
			{
				setBits++;
			}
		}
		// The check runs only when the count rises, so unlocking is not called every frame.
		// Example: with 3 boxes, bits 0 and 2 give a count of 2 and nothing unlocks; the third
		// visit makes 3 ≥ 3.
		if (setBits > lastSetBits)
		{
			lastSetBits = setBits;
			CheckAchievement(setBits);
		}
	}

	private void CheckAchievement(int setBits)
	{
		if (setBits >= triggers.Length)
		{
			AchievementHandler.UnlockAchievement(achievementType);
		}
	}

	public override RGD_LandmarkItem GetSave()
	{
		return new RGD_TriggerBoxAchievementUnlocker(this);
	}

	/// <summary>
	/// Recounts the loaded bits and checks at once, so a save in which every box was visited
	/// unlocks without a new visit.
	/// </summary>
	public void Restore(RGD_TriggerBoxAchievementUnlocker rgd)
	{
		triggersHitFlags = rgd.triggersHitFlags;
		int setBits = 0;
		for (int i = 0; i < triggers.Length; i++)
		{
			if (BitIsSet(triggersHitFlags, i))
			{
				setBits++;
			}
		}
		CheckAchievement(setBits);
	}

	private static void SetBit(ref ulong flags, int bit, bool value)
	{
		if (value)
		{
			// bit must be 0–63. For example, bit 3 sets the value 8.
			flags |= (ulong)(1L << bit);
		}
		else
		{
			flags &= (ulong)(~(1L << bit));
		}
	}

	private static bool BitIsSet(ulong flags, int bit)
	{
		return (flags & (ulong)(1L << bit)) != 0;
	}
}
