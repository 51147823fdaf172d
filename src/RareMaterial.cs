/*
 * Switches the shared material on a set of renderers between their saved originals and materials
 * drawn from a Randomizer. Awake records the originals. Each assign method writes one material to
 * every connection. lastRandomizedIndex records the chosen entry and is reset to 0 when the
 * originals are restored.
 */
using UnityEngine;

public class RareMaterial : MonoBehaviour
{
    [SerializeField]
    RendererMaterialConnection[] materialConnections;
    public Randomizer randomizer;

    public bool IsValid
    {
        get
        {
            // Requires a connections array and at least one randomizer entry, even if that entry's
            // object is null.
            return materialConnections != null && randomizer.GetItemCount() > 0;
        }
    }

    void Awake()
    {
        SaveOriginalMaterial();
    }

    public void Button_AssignRandomMaterial()
    {
        AssignRandomRareMaterial();
    }

    public void Button_AssignOriginalMaterial()
    {
        AssignOriginalMaterial();
    }

    public void AssignRandomRareMaterial()
    {
        if (!IsValid)
        {
            return;
        }

        Material randomMaterial = randomizer.GetRandomItem<Material>();

        AssignSpecificMaterial(randomMaterial);
    }

    public void AssignOriginalMaterial()
    {
        randomizer.lastRandomizedIndex = 0;

        foreach (RendererMaterialConnection connection in materialConnections)
        {
            // Setting sharedMaterial swaps the asset reference and does not create a per-renderer
            // material instance.
            connection.renderer.sharedMaterial = connection.originalMaterial;
        }
    }

    public void AssignSpecificMaterial(uint randomizerIndex)
    {
        if (!IsValid)
        {
            return;
        }

        Material material = randomizer.GetItemByIndex<Material>(randomizerIndex);

        if (material != null)
        {
            // The index is recorded only when it resolves to a material, so an out-of-range index
            // changes nothing.
            randomizer.lastRandomizedIndex = randomizerIndex;
            AssignSpecificMaterial(material);
        }
    }

    public void AssignSpecificMaterial(Material material)
    {
        if (material == null)
        {
            return;
        }

        foreach (RendererMaterialConnection connection in materialConnections)
        {
            connection.renderer.sharedMaterial = material;
        }
    }

    void SaveOriginalMaterial()
    {
        foreach (RendererMaterialConnection connection in materialConnections)
        {
            connection.SaveOriginalMaterial();
        }
    }
}
