/*
 * Fails when any transform under the target has a negative world scale on any axis, and logs its
 * name and scale. DoFix reports false.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fixer_Component_TransformNegativeScale : Fixer_Component_ABS
{
    public List<Transform> failedTransforms = new List<Transform>();
    public override bool DoCheck(Transform target)
    {
        var success = true;

        var transforms = new List<Transform>();

        target.GetComponentsInChildrenRecursively<Transform>(ref transforms);

        foreach (var t in transforms)
        {
            // lossyScale folds in parent scale, so a child under a mirrored parent fails even with
            // a positive local scale.
            Vector3 scale = t.lossyScale;

            if (scale.x < 0 || scale.y < 0 || scale.z < 0)
            {
                Debug.LogError(t.transform.name + scale + " has negative scaling");
                success = false;
            }
        }

        return success;
    }

    public override bool DoFix(Transform target)
    {
        return false;
    }
}
