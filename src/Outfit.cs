/*
 * Applies an outfit's materials to the body, first-person arms and hair renderers, assigning
 * shared materials rather than per-renderer copies.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Assets/Prefabs/Players/Outfit_
/// </summary>
[System.Serializable]
public class Outfit
{
    public Sprite sprite;
    public Sprite fullBodySprite;
    public Material bodyMaterial;
    public Material fpArmMaterial;
    public Material hairMaterial;

    public void ApplyOutfit(SkinnedMeshRenderer bodyMesh, SkinnedMeshRenderer fpArmsMesh, SkinnedMeshRenderer[] hairMeshes)
    {
        // Implement an outfit material array
        if (bodyMesh.sharedMaterials.Length > 1)
        {
            // sharedMaterials returns a copy of the array, so slot 0 is replaced in the copy and
            // the array is assigned back, leaving the other slots as they were.
            Material[] materials = bodyMesh.sharedMaterials;
            materials[0] = bodyMaterial;
            bodyMesh.sharedMaterials = materials;
        }
        else
        {
            bodyMesh.sharedMaterial = bodyMaterial;
        }

        // There is a chance the arms doesn't exist
        if (fpArmsMesh != null)
        {
            fpArmsMesh.sharedMaterial = fpArmMaterial;
        }

        // For all the hair / perm assets materials
        foreach (var item in hairMeshes)
        {
            item.sharedMaterial = hairMaterial;
        }
    }
}
