/*
 * A pickup that a landmark reset brings back only once a chosen quest is finished; otherwise the
 * reset hides it.
 */
using UnityEngine;

public class LandmarkItem_Pickup_QuestReset : LandmarkItem_PickupItem
{
	[SerializeField]
	private QuestType resetQuestType;

	private void OnValidate()
	{
		resetOnLandmarkReset = true;
	}

	protected override void ResetLandmarkItem()
	{
		// This is forced true in the editor and again here, so the item always takes part in
		// resets.
		resetOnLandmarkReset = true;
		if (QuestProgressTracker.HasFinishedQuest(resetQuestType))
		{
			base.ResetLandmarkItem();
		}
		else
		{
			base.gameObject.SetActiveSafe(false);
		}
	}
}
