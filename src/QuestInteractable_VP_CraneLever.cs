/*
 * A crane lever that can only be used after the VarunaCraneKey quest is finished. Each interaction
 * plays a success or failure sound at the lever, and a successful one also starts the crane
 * movement emitter.
 */
using FMODUnity;
using Steamworks;
using UnityEngine;

public class QuestInteractable_VP_CraneLever : QuestInteractable
{
	public override bool CanPlayerInteract(Network_Player player, bool overwriteInventoryValidation = false)
	{
		// The base checks and the finished key quest must both hold. The quest state is read from
		// QuestProgressTracker.
		return base.CanPlayerInteract(player, overwriteInventoryValidation) && QuestProgressTracker.HasFinishedQuest(QuestType.VarunaCraneKey);
	}
	public override void Interact(Network_Player player, bool successFull)
	{
		base.Interact(player, successFull);
		// A failed interaction still plays the fail sound. Only success goes on to the crane
		// emitter.
		RuntimeManager.PlayOneShotSafe((!successFull) ? eventRef_fail : eventRef_sucess, base.transform.position);
		if (successFull)
		{
			if (emitter_craneMove != null)
			{
				emitter_craneMove.PlaySafe();
			}
			else
			{
				Debug.Log("Emitter crane move is null");
			}
		}
	}

	[SerializeField]
	private StudioEventEmitter emitter_craneMove;

	[SerializeField]
	[EventRef]
	private string eventRef_sucess;

	[SerializeField]
	[EventRef]
	private string eventRef_fail;
}
