/*
 * Toggles an open or closed animation from a two-state index, sets the button prompt to the
 * opposite action, and plays the open or close sound only for live presses, not for restores.
 */
using UnityEngine;
using FMODUnity;

public class Placeable_Interactable_OpenClose: Placeable_Interactable
{

    [SerializeField] private Animator animator;

    [SerializeField] private string boolParameter;

    [EventRef] [SerializeField] private string eventRef_open;
    [EventRef] [SerializeField] private string eventRef_close;

    protected override void OnInteract(bool restoring) {
        base.OnInteract(restoring);
        // Index 0 means open and index 1 means closed; any other index changes nothing.
        if (CurrentIndex == 0) {
            animator.SetBool(boolParameter, true);
            button.localizationTerm = "Game/Close";

            if (restoring == false) {
                RuntimeManager.PlayOneShotSafe(eventRef_open, transform.position);
            }
        } else if (CurrentIndex == 1) {
            animator.SetBool(boolParameter, false);
            button.localizationTerm = "Game/Open";

            if (restoring == false) {
                RuntimeManager.PlayOneShotSafe(eventRef_close, transform.position);
            }
        }
    }

    protected override void BlockPlaced() {
        base.BlockPlaced();
        // The animator is enabled only once the block has been placed.
        animator.enabled = true;
    }
}
