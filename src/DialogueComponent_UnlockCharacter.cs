/*
 * Unlocks the configured character each time the linked Dialogue starts a voice data instance. It
 * logs an error instead when no character is assigned.
 */
using UnityEngine;

public class DialogueComponent_UnlockCharacter : DialogueComponent
{
    [SerializeField] private SO_Character characterToUnlock;

    protected override void OnVoiceDataPlayed(SO_VoiceData.Instance_VoiceData voiceDataInstance)
    {
        base.OnVoiceDataPlayed(voiceDataInstance);
        if (characterToUnlock == null)
        {
            Debug.LogError("Can't unlock character because 'characterToUnlock' reference is null");
            return;
        }
        else
        {
            CharacterManager.UnlockCharacterByIndex(characterToUnlock.index);
        }
    }
}
