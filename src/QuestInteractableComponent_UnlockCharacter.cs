/*
 * Quest interactable component data that unlocks characterToUnlock by its index when an
 * interaction finishes, and logs an error if none is assigned.
 */
using UnityEngine;
using System;


[Serializable]
public class QuestInteractable_ComponentData_UnlockCharacter : QuestInteractable_ComponentData {
    public SO_Character characterToUnlock;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull) {
        base.OnFinishedInteraction(player, atStart, successfull);

        if (characterToUnlock == null) {
            Debug.LogError("Can't unlock character because 'characterToUnlock' reference is null");
            return;
        }

        // When atStart is true only the host unlocks the character; otherwise the unlock runs
        // wherever this data finishes an interaction.
        if (!atStart || Raft_Network.IsHost) {
            CharacterManager.UnlockCharacterByIndex(characterToUnlock.index);
        }
    }

}

public class QuestInteractableComponent_UnlockCharacter : QuestInteractableComponentBase<QuestInteractable_ComponentData_UnlockCharacter> {
}
