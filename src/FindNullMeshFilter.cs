/*
 * Runs two passes over this object's hierarchy. Find logs every MeshFilter, inactive ones
 * included, that has no mesh assigned, passing the object as log context. Replace assigns the
 * configured mesh and material to every descendant whose name matches name, or to a descendant of
 * it named filterName.
 */
using System.Collections.Generic;
using UnityEngine;

public class FindNullMeshFilter : MonoBehaviour
{
    [SerializeField] string name;
    [SerializeField] string filterName;
    [SerializeField] Mesh mesh;
    [SerializeField] Material material;

    void Find()
    {
        MeshFilter[] filters = GetComponentsInChildren<MeshFilter>(true);
        foreach (var f in filters)
        {
            if(f.sharedMesh == null)
            {
                Debug.Log(f.gameObject.name, f.gameObject);
            }
        }
    }

    void Replace()
    {
        List<Transform> children = new List<Transform>();

        FindAllChildren(transform, children);

        foreach (Transform child in children)
        {
            if (child == null)
                continue;

            // The serialized name field hides the component's inherited name, so this compares
            // against the configured value, ignoring case.
            if (child.name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
            {
                // A null or empty filterName targets the matched child itself; otherwise the search goes
                // below it, and a child with no such descendant is skipped.
                Transform target = !string.IsNullOrEmpty(filterName) ? child.FindChildRecursively(filterName) : child;
                if (target != null)
                {
                    MeshFilter filter = target.GetComponent<MeshFilter>();
                    MeshRenderer renderer = target.GetComponent<MeshRenderer>();


                    if (filter != null && mesh != null)
                        filter.sharedMesh = mesh;
                    // Assigning renderer.material gives this renderer its own material instance
                    // instead of changing the shared asset.
                    if (renderer != null && material != null)
                        renderer.material = material;
                }
            }
        }
    }


    /// <summary>
    /// Depth-first: grandchildren are added before their parent, and the Contains check keeps each
    /// transform in the list once.
    /// </summary>
    void FindAllChildren(Transform transform, List<Transform> children)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            if (child == null)
                continue;

            if(child.childCount > 0)
            {
                FindAllChildren(child, children);
            }

            if (!children.Contains(child))
                children.Add((child));
        }
    }
}
