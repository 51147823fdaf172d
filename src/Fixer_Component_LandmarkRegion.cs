/*
 * Passes a landmark only if some descendant, active or inactive, has a Region component; DoFix
 * changes nothing and reports true.
 */
using UnityEngine;

public class Fixer_Component_LandmarkRegion : Fixer_Component_ABS
{
    public override bool DoCheck( Transform target)
    {
        return HasRegion(target);
    }

    public override bool DoFix( Transform target)
    {
        return true;
    }

    bool HasRegion(Transform target)
    {
        if (target.GetComponentInChildren<Region>(true) != null)
        {
            return true;
        }

        return false;
    }
}
