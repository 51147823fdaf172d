/*
 * Copies the terrain detail prototypes of one TerrainData asset onto every target asset.
 */
using UnityEngine;

public class TerrainDataCopySettings : MonoBehaviour
{
    public TerrainData sourceData;
    public TerrainData[] targetData;


    public void CopyDetails()
    {
        if (sourceData == null || targetData == null) return;

        // Replaces each target's whole detail list, so details that only a target had are lost.
        var details = sourceData.detailPrototypes;
        foreach (var t in targetData) if (t != null) t.detailPrototypes = details;
    }

    /// <summary>
    /// True only when there is a source and at least one target. CopyDetails does not check for an
    /// empty target array; it simply copies nothing.
    /// </summary>
    public bool CanCopy()
    {
        if (sourceData == null || targetData == null || targetData.Length == 0) return false;

        return true;
    }

    private bool DoesDetailExists(DetailPrototype detail, DetailPrototype[] details)
    {
        for (var i = 0; i < details.Length; i++)
            if (details[i] != null && details[i].Equals(detail))
                return true;

        return false;
    }

    /// <summary>
    /// Matches by texture alone and returns the first entry that shares it, or null if none does.
    /// </summary>
    private DetailPrototype GetMatchingDetail(DetailPrototype detail, DetailPrototype[] details)
    {
        for (var i = 0; i < details.Length; i++)
            if (details[i] != null && details[i].prototypeTexture == detail.prototypeTexture)
                return details[i];

        return null;
    }
}
