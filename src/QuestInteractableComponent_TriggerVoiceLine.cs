/*
 * Quest interactable component data that plays a voice line through a Dialogue when an interaction
 * finishes, and can drive head tracking. With stopOnDialogStart, head tracking is switched off at
 * once. Otherwise handlers are hooked to the dialogue so the head turns toward the local player's
 * camera when the line plays. Tracking stops on cancel unless keepTrackingAfterDialogStoped is
 * set.
 */
using UnityEngine;
using System;

[Serializable]
public class QuestInteractable_ComponentData_VoiceLine : QuestInteractable_ComponentData {
    public Dialogue dialogue;
    public SO_VoiceData voiceLine;
    public HeadTrackingIK headIK;
    public bool stopOnDialogStart;
    public bool keepTrackingAfterDialogStoped;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull) {
        if (headIK != null) {
            if (stopOnDialogStart) {
                headIK.HeadTrackingOff();
            } else {
                // Removing the handlers before adding them keeps each one attached once, however
                // often the interaction finishes.
                dialogue.OnVoiceLinePlayed -= StartIK;
                dialogue.OnVoiceDataCancelled -= StopIK;
                dialogue.OnVoiceLinePlayed += StartIK;
                dialogue.OnVoiceDataCancelled += StopIK;
            }
        }

        base.OnFinishedInteraction(player, atStart, successfull);

        dialogue.PlayVoice(voiceLine, player);
    }

    void StartIK(SO_VoiceLine vo) {
        Network_Player localPlayer = ComponentManager<Network_Player>.Value;
        if (headIK != null && localPlayer != null) {
            headIK.target = localPlayer.CameraTransform;
            headIK.HeadTrackingOn();
        }
    }

    void StopIK(SO_VoiceData.Instance_VoiceData voInstance) {
        if (headIK.target != null && !keepTrackingAfterDialogStoped) {
            headIK.HeadTrackingOff();
        }
    }
}


public class QuestInteractableComponent_TriggerVoiceLine : QuestInteractableComponentBase<QuestInteractable_ComponentData_VoiceLine> {
}
