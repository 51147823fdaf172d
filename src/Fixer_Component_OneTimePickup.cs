/*
 * Checks that a landmark's containsNonResetableLandmarkItem flag is true exactly when at least one
 * LandmarkItem underneath, inactive included, has resetOnLandmarkReset off. A mismatch logs the
 * names of those items, with the landmark as context.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fixer_Component_OneTimePickup : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        bool success = true;


        Landmark l = target.GetComponent<Landmark>();
        
        var pickups = target.GetComponentsInChildren<LandmarkItem>(true);
        var toomanyitems = new List<LandmarkItem>();

        foreach(var pickup in pickups)
        {
            if(pickup.resetOnLandmarkReset == false)
            {
                toomanyitems.Add(pickup);
            }
        }

        // This reads as flag != (count > 0), so a true flag with no such items also fails. The
        // target must carry a Landmark.
        if(l.containsNonResetableLandmarkItem != toomanyitems.Count > 0)
        {
            Debug.LogError(l.transform.name + " is inconsistant with pickup results: " + GetPickupNames(toomanyitems), l);
            success = false;
        }

        return success;
    }

    string GetPickupNames(List<LandmarkItem> pickups)
    {
        string r = string.Empty;
        foreach(var p in pickups)
        {
            r += p.transform.name + " ";
        }

        return r;
    }

    public override bool DoFix(Transform target)
    {
        return true;
    }
}
