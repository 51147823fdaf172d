/*
 * Base settings shared by quest interactable components: when they fire, which interaction index
 * triggers them, an optional voice line, a delay and an overridable finish hook.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class QuestInteractable_ComponentData {
    public QuestInteractable_TriggeredAt triggeredAt;

    [Tooltip("-1 means all indexes triggers the component")]
    public int interactionIndex = -1;

    public SO_VoiceData voiceData;

    [FormerlySerializedAs("interactionTriggerDelay")]
    public float delay;

    public virtual void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull) { }

}
