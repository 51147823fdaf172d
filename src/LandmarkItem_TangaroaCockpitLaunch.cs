/*
 * Gets save data from the TangaroaCockpitLaunch component on the same GameObject; if that
 * component is missing, it logs an error and returns null instead.
 */
using UnityEngine;

public class LandmarkItem_TangaroaCockpitLaunch : LandmarkItem
{
	public override RGD_LandmarkItem GetSave()
	{
		TangaroaCockpitLaunch component = base.GetComponent<TangaroaCockpitLaunch>();
		if ((bool)component)
		{
			return component.GetRGDSave();
		}
		Debug.LogError("Can't save tangaroa cockpit, could not find TangaroaCockpitLaunch.cs next to landmarkitem");
		return null;
	}
}
