/*
 * Activates a reflective line caster when the lever is used successfully, or at start if its
 * object state index is already 1.
 */
using UnityEngine;
public class QuestInteractable_LaserChallenge_Lever : QuestInteractable {
    public ReflectiveRaycast lineCaster;

    protected override void Start() {
        base.Start();
        if (currentObjectStateIndex == 1) {
            lineCaster.SetCastingActive(true);
        }
    }

    public override void Interact(Network_Player player, bool successFull) {
        base.Interact(player, successFull);
        // Failed interactions still run the base handling but leave the caster as it was.
        if (successFull) {
            lineCaster.SetCastingActive(true);
        }
    }
}
