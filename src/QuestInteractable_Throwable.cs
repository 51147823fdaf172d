/*
 * Sends a failed networked interaction with no player whenever this object collides with something
 * on an accepted layer.
 */
using UnityEngine;

public class QuestInteractable_Throwable : QuestInteractable
{
    public LayerMask acceptableCollisionLayers;

    private void OnCollisionEnter(Collision collision) {
        if (Helper.ObjectIsOnLayer(collision.gameObject, acceptableCollisionLayers)) {

            SendOnInteractNetwork(null, false);
        }
    }
}
