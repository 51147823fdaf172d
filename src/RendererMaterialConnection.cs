/*
 * Pairs a renderer with its original material, which is captured from the renderer only if it is
 * not already set.
 */
using System;

[Serializable]
public class RendererMaterialConnection
{
    public UnityEngine.Renderer renderer;
    public UnityEngine.Material originalMaterial;

    public void SaveOriginalMaterial()
    {
        if (originalMaterial == null && renderer != null)
        {
            originalMaterial = renderer.sharedMaterial;
        }
    }
}
