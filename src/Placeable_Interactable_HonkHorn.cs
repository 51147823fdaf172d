/*
 * Plays the horn sound on each live press and stays silent when the index is restored from a save.
 */
using UnityEngine;
using FMODUnity;

public class Placeable_Interactable_HonkHorn : Placeable_Interactable
{

    [SerializeField] private StudioEventEmitter emitter;

    protected override void OnInteract(bool restoring) {
        base.OnInteract(restoring);
        if (restoring == false) {
            emitter.Play();
        }
    }
}
