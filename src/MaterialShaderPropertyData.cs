/*
 * Writes one float into a renderer's MaterialPropertyBlock when an interaction finishes. It does
 * nothing while the property name is still "Undefined" or no renderer is set.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialShaderPropertyData : QuestInteractable_ComponentData
{
    public string shaderPropertyName = "Undefined";
    public Renderer renderer;
    public float materialPropertyValue;

    [HideInInspector]
    public MaterialPropertyBlock materialPropertyBlock;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull)
    {
        base.OnFinishedInteraction(player, atStart, successfull);

        if (shaderPropertyName != "Undefined" && renderer != null)
        {
            // The renderer's current overrides are read into the block first, so other values
            // survive. The block itself is created in the MaterialShaderProperty component's
            // Awake.
            this.renderer.GetPropertyBlock(materialPropertyBlock);
            this.materialPropertyBlock.SetFloat(shaderPropertyName, materialPropertyValue);
            this.renderer.SetPropertyBlock(materialPropertyBlock);
        }
    }
}
