/*
 * Keeps one start cap and one end cap, cloned from prefabs, as children of this object and places
 * them at t = 0 and t = 1 of the extruder's path on each generation. Existing caps are found again
 * by name, so a cap made earlier is repositioned instead of duplicated, and it is replaced only
 * when its prefab changes. Clearing destroys both caps.
 */
using UnityEngine;

public class ExtrudeMeshComponent_Caps : ExtrudeMeshComponent
{
    [SerializeField] GameObject startCapPrefab;
    [SerializeField] float scale = 1f;
    [SerializeField] bool flipStartCap = false;
    [SerializeField] bool inheritsShapeScale = true;
    [SerializeField] GameObject endCapPrefab;
    [SerializeField] bool flipEndCap = false;
    GameObject startCap;
    GameObject endCap;

    /// <summary>
    /// Child names are prefix plus prefab name; the prefix lets FindCap recognise caps and the full
    /// name shows which prefab made them.
    /// </summary>
    const string startCapPrefix = "StartCap: ";
    const string endCapPrefix = "EndCap: ";

    protected override void OnExtrudeMeshGenerate()
    {
        base.OnExtrudeMeshGenerate();

        GenerateCaps();
    }

    protected override void OnExtrudeMeshClear()
    {
        base.OnExtrudeMeshClear();

        ClearCaps();
    }

    #region Caps
    private void GenerateCaps()
    {
        if (startCapPrefab != null)
        {
            // A wrong cap is destroyed before the new one is made, so it is not left beside it.
            if (!HasCorrectStartCap())
            {
                ClearStartCap();

                startCap = InstantiatePrefab(startCapPrefab);
                if (startCap != null)
                {
                    startCap.transform.SetParent(transform);
                    startCap.transform.name = startCapPrefix + startCapPrefab.name;
                }
            }

            if (startCap != null)
            {
                ExtrudeMesh.OrientedPoint path = extrudeMeshScript.GetOrientedPoint(0);

                startCap.transform.position = path.pos;
                // Scale is prefab scale times scale times shapeScale when inherited: prefab scale
                // 1, scale 2 and shapeScale 0.5 give 1.
                startCap.transform.localScale = startCapPrefab.transform.localScale * scale * (inheritsShapeScale ? extrudeMeshScript.shapeScale : 1);
                startCap.transform.rotation = path.rot;
                // Flipping turns the cap 180 degrees about its own up axis so it faces back along
                // the path.
                if (flipStartCap)
                {
                    startCap.transform.rotation = Quaternion.LookRotation(-startCap.transform.forward, startCap.transform.up);
                }
            }
        }

        if (endCapPrefab != null)
        {
            if (!HasCorrectEndCap())
            {
                ClearEndCap();

                endCap = InstantiatePrefab(endCapPrefab);
                if (endCap != null)
                {
                    endCap.transform.SetParent(transform);
                    endCap.transform.name = endCapPrefix + endCapPrefab.name;
                }
            }

            if (endCap != null)
            {
                ExtrudeMesh.OrientedPoint path = extrudeMeshScript.GetOrientedPoint(1);

                endCap.transform.position = path.pos;
                endCap.transform.localScale = endCapPrefab.transform.localScale * scale * (inheritsShapeScale ? extrudeMeshScript.shapeScale : 1);
                endCap.transform.rotation = path.rot;
                if (flipEndCap)
                {
                    endCap.transform.rotation = Quaternion.LookRotation(-endCap.transform.forward, endCap.transform.up);
                }
            }
        }
    }

    private void ClearCaps()
    {
        ClearStartCap();
        ClearEndCap();
    }

    private void ClearStartCap()
    {
        if (startCap != null)
        {
            // DestroyImmediate works outside play mode, where these caps are also removed.
            DestroyImmediate(startCap);
            startCap = null;
        }
    }

    private void ClearEndCap()
    {
        if (endCap != null)
        {
            DestroyImmediate(endCap);
            endCap = null;
        }
    }

    private bool HasCorrectStartCap()
    {
        if (startCap == null)
        {
            // The field is not serialized, so after a reload it starts null and the cap is looked
            // up among the children by prefix.
            startCap = FindCap(startCapPrefix);
        }

        if (startCap == null || startCapPrefab == null)
        {
            return false;
        }

        // A name mismatch means the prefab was swapped: a cap named "StartCap: A" fails once the
        // prefab is B, so it gets rebuilt.
        if (startCap.name != startCapPrefix + startCapPrefab.name)
        {
            return false;
        }

        return true;
    }

    private bool HasCorrectEndCap()
    {
        if (endCap == null)
        {
            endCap = FindCap(endCapPrefix);
        }

        if (endCap == null || endCapPrefab == null)
        {
            return false;
        }

        if (endCap.name != endCapPrefix + endCapPrefab.name)
        {
            return false;
        }

        return true;
    }

    private GameObject FindCap(string namePrefix)
    {
        // Only direct children are searched and the first name starting with the prefix wins; the
        // two prefixes differ, so start and end caps never match each other.
        if (transform.childCount > 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child != null)
                {
                    if (child.name.StartsWith(namePrefix))
                    {
                        return child.gameObject;
                    }
                }
            }
        }

        return null;
    }
    #endregion
}
