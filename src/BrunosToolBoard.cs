/*
 * Drives a board of tool slots that counts as complete when every slot's QuestInteractable is at
 * its maximum state. The board state is re-evaluated in Awake and OnEnable, after host save
 * loading or late client world receipt, and after each slot interaction. Completion sets the
 * animator's ToolsPlaced flag, enables the hidden note collider and swaps the shimmer object for
 * the plain one.
 */
using FMODUnity;
using UnityEngine;

public class BrunosToolBoard : MonoBehaviour {
	[SerializeField]
	private QuestInteractable[] toolslots;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private GameObject toolboardNoShimmer;

	[SerializeField]
	private GameObject toolboardShimmer;

	[EventRef]
	public string eventRef_toolboardFall_sound;

	/// <summary>
	/// Set to true only in UpdateBoardState and never cleared in this class, so the board stays
	/// complete once reached.
	/// </summary>
	private bool toolboardComplete;

	public Collider hiddenNoteCollider;

	private void Awake() {
		for (int i = 0; i < toolslots.Length; i++) {
			toolslots[i].OnInteract += OnToolSlotInteract;
		}
		if (Raft_Network.IsHost) {
			SaveAndLoad.LoadComplete += UpdateBoardState;
		}
		else {
			Raft_Network.OnWorldReceivedLate += UpdateBoardState;
		}
		UpdateBoardState();
	}

	private void OnDestroy() {
		SaveAndLoad.LoadComplete -= UpdateBoardState;
		Raft_Network.OnWorldReceivedLate -= UpdateBoardState;
	}

	private void OnEnable() {
		UpdateBoardState();
	}

	private void OnToolSlotInteract(int objectStateIndex, bool atStart, Network_Player player, bool success) {
		UpdateBoardState();
		// Interactions flagged atStart skip the achievement and the fall sound; any other
		// interaction that finds the board complete triggers both.
		if (toolboardComplete && !atStart) {
			AchievementHandler.UnlockAchievement(AchievementType.ach_brunosToolboard);
			PlayToolBoardFall();
		}
	}

	public void PlayToolBoardFall() {
		RuntimeManager.PlayOneShotSafe(eventRef_toolboardFall_sound, base.transform.position);
	}

	private void UpdateBoardState() {
		if (AllToolsPlaced()) {
			toolboardComplete = true;
			animator.SetBool("ToolsPlaced", toolboardComplete);
		}
		hiddenNoteCollider.enabled = toolboardComplete;
		toolboardShimmer.SetActiveSafe(!toolboardComplete);
		toolboardNoShimmer.SetActiveSafe(toolboardComplete);
	}

	/// <summary>
	/// Returns true when the slot array is empty.
	/// </summary>
	private bool AllToolsPlaced() {
		QuestInteractable[] array = toolslots;
		foreach (QuestInteractable questInteractable in array) {
			if (!questInteractable.IsAtMaxStateIndex) {
				return false;
			}
		}
		return true;
	}
}
