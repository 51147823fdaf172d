/*
 * Adds a milk-gathering sound to each harvest. The sound plays at the bucket after the base
 * harvest whenever the event reference is valid.
 */
using UnityEngine;

public class ResourceCollector_Bucket : ResourceCollector
{
    [SerializeField, FMODUnity.EventRef]
    private string eventRef_gatherMilk;

    public override void OnHarvest()
    {
        base.OnHarvest();

        if (eventRef_gatherMilk.IsValid())
        {
            FMODUnity.RuntimeManager.PlayOneShot(eventRef_gatherMilk, this.transform.position);
        }
    }
}
