/*
 * Gets save data from the linked fight challenge, or logs an error and returns null if none is
 * assigned. On reset, it calls CompleteChallenge again when that challenge was already completed.
 */
using UnityEngine;

public class LandmarkItem_FightChallenge : LandmarkItem
{
	public Fight_Challenge_Selene fightChallenge;

	public override RGD_LandmarkItem GetSave()
	{
		if ((bool)fightChallenge)
		{
			return fightChallenge.GetRGDSave();
		}
		Debug.LogError("Can't save temperance_FightChallenge, unassigned fight challenge");
		return null;
	}

	protected override void ResetLandmarkItem()
	{
		base.ResetLandmarkItem();
		// Unlike GetSave, this has no null check, so fightChallenge must be assigned.
		if (fightChallenge.isCompleted)
		{
			fightChallenge.CompleteChallenge();
		}
	}
}
