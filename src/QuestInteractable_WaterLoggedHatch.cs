/*
 * Hatch interactable that, on a successful interaction, finishes the configured quest over the
 * network and opens the linked hatch. ResetFromCheat empties the hatch's fill and returns its
 * ladder to the default position.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class QuestInteractable_WaterLoggedHatch : QuestInteractable {
    [SerializeField]
    private QuestType questToCompleteOnDone = QuestType.TangaroaFloodStarted;

    public LandmarkItem_WaterLoggedHatch hatch;

    protected override void Start() {
        base.Start();
    }

    public override void Interact(Network_Player player, bool successFull) {
        base.Interact(player, successFull);

        if (successFull) {
            QuestProgressTracker.FinishQuestRPC(questToCompleteOnDone);
            hatch.HatchInteract();
        }
    }

    public override void ResetFromCheat() {
        base.ResetFromCheat();
        hatch.fillComponent.SetNormalizedValue(0);
        hatch.ladderCollider.transform.position = hatch.defaultLadderPos;
    }
}
