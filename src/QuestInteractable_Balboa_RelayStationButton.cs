using System;
using UnityEngine;

public class QuestInteractable_Balboa_RelayStationButton : QuestInteractable
{
	public static Action OnBalboaRelayStationButtonPressed;

	[SerializeField]
	private QuestType relayStationQuest = QuestType.BalboaRelayStation1;

	public override void Interact(Network_Player player, bool successFull)
	{
		base.Interact(player, successFull);
		if (successFull)
		{
			// The host finishes the quest for everyone before the screens count the stations.
			if (Raft_Network.IsHost)
			{
				QuestProgressTracker.FinishQuestRPC(relayStationQuest);
			}
			OnBalboaRelayStationButtonPressed.CallSafe();
		}
	}
}
