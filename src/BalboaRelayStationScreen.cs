/*
 * Shows how many of the three Balboa relay station quests are finished. It recomputes once in
 * Awake, on every relay button press, and once the world state is in: after save loading on the
 * host, or on late world receipt on a client.
 */
using TMPro;
using UnityEngine;

public class BalboaRelayStationScreen : MonoBehaviour {
	[SerializeField]
	private TextMeshPro frequencyText;

	[SerializeField]
	private TextMeshPro stationsActivatedText;

	[SerializeField]
	private GameObject edgeGlow;

	private void Awake() {
		QuestInteractable_Balboa_RelayStationButton.OnBalboaRelayStationButtonPressed += RefreshScreen;
		if (Raft_Network.IsHost) {
			SaveAndLoad.LoadComplete += RefreshScreen;
		}
		else {
			Raft_Network.OnWorldReceivedLate += RefreshScreen;
		}
		RefreshScreen();
	}

	private void OnDestroy() {
		QuestInteractable_Balboa_RelayStationButton.OnBalboaRelayStationButtonPressed -= RefreshScreen;
		// Both are unsubscribed regardless of role; removing a handler that was never added has no
		// effect.
		SaveAndLoad.LoadComplete -= RefreshScreen;
		Raft_Network.OnWorldReceivedLate -= RefreshScreen;
	}

	private void RefreshScreen() {
		int activeStationCount = GetActiveStationCount();
		// None finished: both texts are hidden and, further down, the edge glow is turned off.
		if (activeStationCount == 0) {
			frequencyText.gameObject.SetActiveSafe(value: false);
			stationsActivatedText.gameObject.SetActiveSafe(value: false);
		}
		else {
			// All three finished: the frequency is shown instead of the count, and note 902 is
			// unlocked over the network on every refresh that finds all three done.
			bool flag = activeStationCount == 3;
			frequencyText.gameObject.SetActiveSafe(flag);
			stationsActivatedText.gameObject.SetActiveSafe(!flag);
			if (!flag) {
				// The count is passed through LocalizationParameters.itemX before GetTerm reads
				// the term, e.g. two finished gives "2/3 ".
				LocalizationParameters.itemX = activeStationCount + "/3 ";
				stationsActivatedText.text = Helper.GetTerm("Game/Balboa/RelayStationsActive", true);
			}
			else {
				NoteBook value = ComponentManager<NoteBook>.Value;
				if (value != null) {
					value.UnlockSpecificNoteNetworked(902, true);
				}
			}
		}
		edgeGlow.SetActiveSafe(activeStationCount > 0);
	}

	private int GetActiveStationCount() {
		int num = 0;
		if (QuestProgressTracker.HasFinishedQuest(QuestType.BalboaRelayStation1)) {
			num++;
		}
		if (QuestProgressTracker.HasFinishedQuest(QuestType.BalboaRelayStation2)) {
			num++;
		}
		if (QuestProgressTracker.HasFinishedQuest(QuestType.BalboaRelayStation3)) {
			num++;
		}
		return num;
	}
}
