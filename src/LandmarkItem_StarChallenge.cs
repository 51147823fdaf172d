/*
 * Gets save data from the StarChallenge component on the same GameObject, or logs an error and
 * returns null when that component is absent.
 */
using UnityEngine;

public class LandmarkItem_StarChallenge : LandmarkItem
{
	public override RGD_LandmarkItem GetSave()
	{
		StarChallenge component = base.GetComponent<StarChallenge>();
		if ((bool)component)
		{
			return component.GetRGDSave();
		}
		Debug.LogError("Can't save starchallenge, could not find ComputerChallengeScript next to landmarkitem");
		return null;
	}
}
