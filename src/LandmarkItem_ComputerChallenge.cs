/*
 * Gets this landmark item's save data from the ComputerChallenge component on the same GameObject;
 * if that component is missing, it logs an error and returns null.
 */
using UnityEngine;

public class LandmarkItem_ComputerChallenge : LandmarkItem
{
	public override RGD_LandmarkItem GetSave()
	{
		ComputerChallenge component = base.GetComponent<ComputerChallenge>();
		if ((bool)component)
		{
			return component.GetRGDSave();
		}
		Debug.LogError("Can't save computerchallenge, could not find ComputerChallengeScript next to landmarkitem");
		return null;
	}
}
