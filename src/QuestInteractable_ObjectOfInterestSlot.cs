/*
 * On the host, starts the networked interaction once any object is parented under the tracker
 * while the slot is still in its first state.
 */
using UnityEngine;

public class QuestInteractable_ObjectOfInterestSlot : QuestInteractable
{
	[SerializeField]
	private Transform objectOfInterestTracker;

	protected virtual void Update()
	{
		if (Raft_Network.IsHost && base.CurrentObjectStateIndex == 0 && objectOfInterestTracker.childCount > 0)
		{
			SendOnInteractNetwork();
		}
	}
}
