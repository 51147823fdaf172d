/*
 * Adds a shader highlight to a state that also applies invulnerability through its base class. On
 * entry, the renderer's property block gets _Invulnarable_Intensity set to shaderIntensity, and on
 * exit that value is set back to 0. The block is read from the renderer before it is written, so
 * other per-renderer overrides on it stay in place.
 */
using UnityEngine;

public class AI_StateHyenaBossInvulnerable : AI_Component_ApplyInvurnerability
{
    [SerializeField] private new Renderer renderer;
    [SerializeField] private float shaderIntensity = 1.5f;

    /// <summary>
    /// Created on the first entry or exit and then reused, so later state changes do not allocate a
    /// new block.
    /// </summary>
    private MaterialPropertyBlock materialPropertyBlock = null;

    public override void OnEnterState()
    {
        base.OnEnterState();
        if (materialPropertyBlock == null)
        {
            materialPropertyBlock = new MaterialPropertyBlock();
        }
        renderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat("_Invulnarable_Intensity", shaderIntensity);
        renderer.SetPropertyBlock(materialPropertyBlock);
    }

    public override void OnExitState()
    {
        base.OnExitState();
        if(materialPropertyBlock == null)
        {
            materialPropertyBlock = new MaterialPropertyBlock();
        }
        renderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat("_Invulnarable_Intensity", 0);
        renderer.SetPropertyBlock(materialPropertyBlock);
    }
}
