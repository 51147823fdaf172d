/*
 * Switches groups of lights on or off together with their glow. In each sub-setting, every
 * non-null light gets lightEnabled, and every non-null renderer gets the emission material when
 * lights are enabled and the normal material otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class LightComponentSubData
{
    public Light[] lights;
    public Renderer[] renderers;
    public Material normalMaterial;
    public Material emissionMaterial;
}

[Serializable]
public class LightComponentData : QuestInteractable_ComponentData
{
    public bool lightEnabled;
    public LightComponentSubData[] lightSettings;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull)
    {
        base.OnFinishedInteraction(player, atStart, successfull);

        foreach (var data in lightSettings)
        {
            foreach (var light in data.lights)
            {
                if (light != null)
                {
                    light.enabled = this.lightEnabled;
                }
            }

            foreach (var rend in data.renderers)
            {
                if (rend != null)
                {
                    // sharedMaterial swaps the material reference without creating a per-renderer
                    // copy.
                    rend.sharedMaterial = this.lightEnabled ? data.emissionMaterial : data.normalMaterial;
                }
            }
        }
    }
}
