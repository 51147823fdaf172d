/*
 * Base for behaviours that react each time the linked Dialogue starts a voice data instance.
 * Subclasses override OnVoiceDataPlayed.
 */
using UnityEngine;

public class DialogueComponent : MonoBehaviour
{
    [SerializeField] private Dialogue dialogue;

    private void Start()
    {
        dialogue.OnVoiceDataPlayed += OnVoiceDataPlayed;
    }

    protected virtual void OnVoiceDataPlayed(SO_VoiceData.Instance_VoiceData voiceDataInstance)
    {
    }
}
