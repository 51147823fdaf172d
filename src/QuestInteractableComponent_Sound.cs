/*
 * Quest interactable component that plays sound when its interaction finishes. With
 * useOneShotSound it fires eventRef_sound once, attached to soundPlayLocationTransform's
 * GameObject if one is set, otherwise at this component's position. In any other case it starts
 * each assigned StudioEventEmitter.
 */
using FMODUnity;
using System;
using UnityEngine;

[Serializable]
public class SoundComponentData : QuestInteractable_ComponentData {
    [EventRef] public string eventRef_sound;
    public Transform soundPlayLocationTransform;
    public StudioEventEmitter[] emitter;
    public bool useOneShotSound = true;
}

public class QuestInteractableComponent_Sound : QuestInteractableComponentBase<SoundComponentData> {
    protected override void FinishInteractionWithData(SoundComponentData data, Network_Player player, bool atStart, bool successfull) {
        base.FinishInteractionWithData(data, player, atStart, successfull);

        if (data.useOneShotSound) {
            if (data.soundPlayLocationTransform != null) {
                RuntimeManager.PlayOneShotAttachedSafe(data.eventRef_sound, data.soundPlayLocationTransform.gameObject);
            } else {
                RuntimeManager.PlayOneShotSafe(data.eventRef_sound, transform.position);
            }
        } else {
            // Null slots are skipped, but in this mode the emitter array itself must be assigned.
            for (int i = 0; i < data.emitter.Length; i++) {
                if (data.emitter[i] == null) {
                    continue;
                }
                data.emitter[i].PlaySafe();
            }
        }
    }
}
