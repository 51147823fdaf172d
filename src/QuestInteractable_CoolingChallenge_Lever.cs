/*
 * Lever whose use is gated by quest progress. In state 0 it needs the cooling rods quest finished,
 * in state 1 the reactor quest, and in any other state it cannot be used.
 */
using UnityEngine;
public class QuestInteractable_CoolingChallenge_Lever : QuestInteractable {
    public override bool CanPlayerInteract(Network_Player player, bool overwriteInventoryValidation = false) {
        switch (currentObjectStateIndex) {
            case 0:
                return QuestProgressTracker.HasFinishedQuest(QuestType.TemperanceCoolingRodsInserted) && base.CanPlayerInteract(player, overwriteInventoryValidation);
            case 1:
                return QuestProgressTracker.HasFinishedQuest(QuestType.TemperanceReactorComplete) && base.CanPlayerInteract(player, overwriteInventoryValidation);
            default:
                return false;
        }
    }

    /// <summary>
    /// The prompt follows the same quest conditions as CanPlayerInteract, so in states other than 0
    /// and 1 nothing is shown.
    /// </summary>
    public override void DisplayInteractText(Network_Player player) {
        switch (currentObjectStateIndex) {
            case 0:
                if (QuestProgressTracker.HasFinishedQuest(QuestType.TemperanceCoolingRodsInserted)) {
                    base.DisplayInteractText(player);
                }
                break;
            case 1:
                if (QuestProgressTracker.HasFinishedQuest(QuestType.TemperanceReactorComplete)) {
                    base.DisplayInteractText(player);
                }
                break;
        }
    }
}
