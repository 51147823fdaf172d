/*
 * Empties the linked container whenever the landmark resets, and saves this item together with
 * that container.
 */
using UnityEngine;

public class LandmarkItem_Container : LandmarkItem
{
	[SerializeField]
	private Container container;

	public override void OnLandmarkReset()
	{
		base.OnLandmarkReset();
		if ((bool)container)
		{
			container.DestroyAllItems();
		}
	}

	public override RGD_LandmarkItem GetSave()
	{
		return new RGD_LandmarkItem_Container(this, container);
	}
}
