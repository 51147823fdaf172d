/*
 * Gives each shader-property entry its own MaterialPropertyBlock in Awake, which the entry needs
 * before it can copy and update the renderer's block.
 */
using UnityEngine;

public class QuestInteractableComponent_MaterialShaderProperty : QuestInteractableComponentBase<MaterialShaderPropertyData>
{
    protected override void Awake()
    {
        base.Awake();

        foreach (var comp in this.dataComponents)
        {
            var data = comp as MaterialShaderPropertyData;
            if (data != null)
            {
                data.materialPropertyBlock = new MaterialPropertyBlock();
            }
        }
    }
}
