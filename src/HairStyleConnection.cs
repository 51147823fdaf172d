/*
 * Shows or hides the models tied to a hair style. When a renderer is set, it also applies
 * blendShapeValue to one blend shape on show and resets that shape to 0 on hide.
 */
using UnityEngine;

[System.Serializable]
public class HairStyleConnection
{
    public HairStyle hairStyle;
    public SkinnedMeshRenderer blendShapeRenderer;
    public int blendShapeIndex;
    /// <summary>
    /// Blend shape weights use a 0 to 100 scale, which this range matches.
    /// </summary>
    [Range(0, 100f)]
    public float blendShapeValue;

    public GameObject[] models;

    public void SetState(bool state)
    {
        for (int i = 0; i < models.Length; i++)
        {
            var model = models[i];

            if (model != null)
            {
                model.SetActiveSafe(state);
            }
        }

        // Do the face blind mask
        if (blendShapeRenderer != null)
        {
            if (state == true)
            {
                blendShapeRenderer.SetBlendShapeWeight(blendShapeIndex, blendShapeValue);
            }
            else
            {
                blendShapeRenderer.SetBlendShapeWeight(blendShapeIndex, 0f);
            }
        }
    }
}
