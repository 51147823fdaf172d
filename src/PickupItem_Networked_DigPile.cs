/*
 * A dig pile pickup. After the base pickup handling, the spawn setting creates the configured
 * object at the pile's position with no parent and plays the spawn sound there. The none setting
 * leaves only the base behaviour.
 */
using FMODUnity;
using UnityEngine;

public class PickupItem_Networked_DigPile : PickupItem_Networked
{
    public GameObject spawnableObject;

    [SerializeField] private OnDigUpTrickOrTreatType trickOrTreatType = OnDigUpTrickOrTreatType.spawn;
    [SerializeField, FMODUnity.EventRef] private string eventRef_spawnBug;

    public override void HandleOnPickedUp()
    {
        base.HandleOnPickedUp();

        switch (trickOrTreatType)
        {
            case OnDigUpTrickOrTreatType.spawn:
                Instantiate(spawnableObject, transform.position, Quaternion.identity, null);
                RuntimeManager.PlayOneShotSafe(eventRef_spawnBug, transform.position);
                break;
        }
    }

    private enum OnDigUpTrickOrTreatType
    {
        none, spawn
    }
}
