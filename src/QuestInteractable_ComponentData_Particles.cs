/*
 * Applies one chosen action to a particle system when an interaction finishes. The actions turn
 * emission on or off, play or stop the system, detach it from its parent, or play it and then
 * detach it. Nothing happens without a particle system or for unlisted actions.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestInteractable_ComponentData_Particles : QuestInteractable_ComponentData
{
    /// <summary>
    /// Passed to Play and Stop as withChildren; the emission and unparent actions touch only this
    /// system.
    /// </summary>
    public bool modifyChildParticleSystems = true;
    public ParticleComponentModification componentModification;
    public ParticleSystem particleSystem;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull)
    {
        base.OnFinishedInteraction(player, atStart, successfull);

        if (this.particleSystem != null)
        {
            switch (this.componentModification)
            {
                case ParticleComponentModification.Enable_Emission:
                    {
                        // The emission module is a struct handle, so setting enabled on the local
                        // copy still changes the system.
                        var emission = this.particleSystem.emission;
                        emission.enabled = true;
                        break;
                    }
                case ParticleComponentModification.Disable_Emission:
                    {
                        var emission = this.particleSystem.emission;
                        emission.enabled = false;
                        break;
                    }
                case ParticleComponentModification.Play:
                    {
                        this.particleSystem.Play(this.modifyChildParticleSystems);
                        break;
                    }
                case ParticleComponentModification.Stop:
                    {
                        this.particleSystem.Stop(this.modifyChildParticleSystems);
                        break;
                    }
                case ParticleComponentModification.Unparent:
                    {
                        // Unparenting stops the system from following its former parent.
                        this.particleSystem.gameObject.transform.SetParentSafe(null);
                        break;
                    }
                case ParticleComponentModification.PlayAndUnparent:
                    {
                        // Playback starts first and the system is then detached, so the effect
                        // keeps running away from its parent.
                        this.particleSystem.Play(this.modifyChildParticleSystems);
                        this.particleSystem.gameObject.transform.SetParentSafe(null);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
    }

}
