/*
 * Empties every slot holding a valid item, playing the trash sound once only if something was
 * removed.
 */
using FMODUnity;
using UnityEngine;

public class Inventory_Trashcan : Inventory
{
	public void Button_EmptyTrash()
	{
		bool flag = false;
		foreach (Slot slot in this.allSlots)
		{
			if (slot != null && slot.HasValidItemInstance())
			{
				if (!flag && slot.HasValidItemInstance())
				{
					flag = true;
				}
				slot.SetItem(null);
			}
		}
		// An already empty can stays silent.
		if (flag)
		{
			RuntimeManager.PlayOneShotSafe(this.eventRef_useTrashCan, default(Vector3));
		}
	}

	[EventRef]
	[SerializeField]
	private string eventRef_useTrashCan;
}
