/*
 * Turns a ragdoll on when an interaction finishes. A positive ragdollForce also pushes every part,
 * while zero or a negative force only enables the ragdoll.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestInteractable_ComponentData_RagdollComponent : QuestInteractable_ComponentData
{
    public RagdollManager ragDollManager;
    public float ragdollForce;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull)
    {
        base.OnFinishedInteraction(player, atStart, successfull);

        if (this.ragDollManager != null)
        {
            this.ragDollManager.SetRagdollState(true);

            if (this.ragdollForce > 0)
            {
                this.ragDollManager.AddForceToAllParts(this.ragdollForce);
            }
        }
    }
}
