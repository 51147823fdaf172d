/*
 * Gets save data from the linked JusticeScale; if that reference is null, it logs an error and
 * returns null.
 */
using UnityEngine;

public class LandmarkItem_JusticeScale : LandmarkItem
{
	[SerializeField]
	private JusticeScale justiceScale;

	public override RGD_LandmarkItem GetSave()
	{
		if ((bool)justiceScale)
		{
			return justiceScale.GetRGDSave();
		}
		Debug.LogError("Can't save Landmarkitem_JusticeScale, justiceScale reference is null");
		return null;
	}
}
