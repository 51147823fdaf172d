/*
 * Quest interactable component that, when an interaction finishes, shakes the camera with the
 * configured settings for a local player within shakeRadius of this component.
 */
using System;
using UnityEngine;

[Serializable]
public class ScreenShakeComponentData : QuestInteractable_ComponentData {
    public SO_CameraShaker cameraShakeSettings;
    [Tooltip("How close does the player need to be to experience the shake")]
    public float shakeRadius = 10f;
}

public class QuestInteractableComponent_ScreenShake : QuestInteractableComponentBase<ScreenShakeComponentData> {
    ScreenEffectManager screenEffectManager;

    protected override void Start() {
        base.Start();

        screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
    }

    protected override void FinishInteractionWithData(ScreenShakeComponentData data, Network_Player player, bool atStart, bool successfull) {
        base.FinishInteractionWithData(data, player, atStart, successfull);

        // A radius of zero or less skips the distance test, so the shake runs on every machine
        // that finishes the interaction.
        if (data.shakeRadius <= 0 || Helper.LocalPlayerIsWithinDistance(transform.position, data.shakeRadius)) {
            if (screenEffectManager != null && data != null) {
                screenEffectManager.ShakeCamera(data.cameraShakeSettings);
            }
        }
    }
}
