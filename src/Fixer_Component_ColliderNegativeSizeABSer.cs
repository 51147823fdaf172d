/*
 * Collects colliders under the target whose world bounds have a negative size on any axis, then
 * logs a count followed by each collider's name and size. Null entries are skipped, and DoFix
 * changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fixer_Component_ColliderNegativeSizeABSer : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        var cols = new List<Collider>();

        target.GetComponentsInChildrenRecursively(ref cols);

        var success = true;

        var negativeCols = new List<Collider>();

        foreach (var c in cols)
        {
            if (c != null)
            {
                // Zero-size axes pass; only strictly negative sizes are counted.
                if (c.bounds.size.x >= 0 && c.bounds.size.y >= 0 && c.bounds.size.z >= 0)
                    continue;
                negativeCols.Add(c);


                success = false;
            }
        }

        if (success == false)
        {
            Debug.LogError("Collis are Negative and invalid for " + negativeCols.Count + " Colliders!");

            foreach (var c in negativeCols)
            {
                Debug.LogError(c.transform.name + " Has invalid collider size! " + c.bounds.size);
            }
        }

        return success;
    }

    public override bool DoFix(Transform target)
    {
        return true;
    }
}
