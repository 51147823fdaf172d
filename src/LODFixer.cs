/*
 * Pushes a serialized list of per-level renderers and screen heights into the LODGroup on the same
 * object. Awake first re-points each stored renderer at a same-named child of this transform, then
 * applies the levels through OnValidate and removes this component. While building the LOD array,
 * each level's transition height is clamped to sit at least 0.05 below the level before it, and
 * the clamped value is written back into lods.
 */
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public class LODFixer_LOD
{
    [HideInInspector]
    public string name;
    public Renderer[] renderers;

    [Range(0, 1)]
    public float screenHeight;
}

public class LODFixer : MonoBehaviour
{
    public LODFixer_LOD[] lods;

    LODGroup lodGroup;
    bool isDirty;

    // Unity methods
    void Awake()
    {
        isDirty = true;

        if (lodGroup == null) lodGroup = GetComponent<LODGroup>();

        // Correct lods at runtime
        foreach (LODFixer_LOD lod in lods)
        {
            for (int i = 0; i < lod.renderers.Length; i++)
            {
                // Replaces each stored renderer with the Renderer on the child of this transform
                // whose name matches the stored renderer's object name.
                lod.renderers[i] = transform.Find(lod.renderers[i].transform.name).GetComponent<Renderer>();
            }
        }

        OnValidate();

        Destroy(this);
    }
    void OnValidate()
    {
        // isDirty starts false and only Awake sets it, so this runs once after Awake; later calls
        // return early until the flag is set again.
        if (!isDirty) return;
        isDirty = false;

        if (lodGroup == null) lodGroup = GetComponent<LODGroup>();

        LOD[] myLODs = new LOD[lods.Length];
        for (int i = 0; i < myLODs.Length; i++)
        {
            if (lods[i].renderers != null)
            {
                myLODs[i].renderers = lods[i].renderers;
            }

            myLODs[i].screenRelativeTransitionHeight = lods[i].screenHeight;
            
            if (i != 0)
            {
                // Level 0 is never clamped. Example: previous height 0.6 and this one 0.58; 0.58 >
                // 0.55, so it becomes 0.55 in both the LOD and the serialized field.
                if (myLODs[i].screenRelativeTransitionHeight > myLODs[i - 1].screenRelativeTransitionHeight - .05f)
                {
                    myLODs[i].screenRelativeTransitionHeight = myLODs[i - 1].screenRelativeTransitionHeight - .05f;
                    lods[i].screenHeight = myLODs[i].screenRelativeTransitionHeight;
                }
            }
        }
        lodGroup.SetLODs(myLODs);
    }
}
