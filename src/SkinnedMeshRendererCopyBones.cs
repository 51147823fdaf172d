/*
 * Rebinds destinationRenderer to same-named bones under destinationSkeleton. Each bone is looked
 * up by the name of the source renderer's bone at the same index.
 */
using UnityEngine;

public class SkinnedMeshRendererCopyBones : MonoBehaviour
{
    public Transform destinationSkeleton;


    public SkinnedMeshRenderer destinationRenderer;
    public SkinnedMeshRenderer sourceRenderer;


    public void CopyBones()
    {
        if (sourceRenderer == null)
        {
            Debug.LogError("Source renderer is null");
            return;
        }

        if (destinationRenderer == null)
        {
            Debug.LogError("Destination renderer is null");
            return;
        }

        // The bone order must match the source array, because the mesh's bone weights refer to
        // bones by index.
        var bones = new Transform[sourceRenderer.bones.Length];
        for (var i = 0; i < sourceRenderer.bones.Length; i++)
            bones[i] = destinationSkeleton.FindChildRecursively(sourceRenderer.bones[i].transform.name);

        destinationRenderer.bones = bones;

        Debug.Log("Copied " + bones.Length + " bones");
    }
}
