/*
 * Saving is delegated to a ClawChallenge on the same GameObject; if none is present, it logs an
 * error and returns null.
 */
using UnityEngine;

public class LandmarkItem_ClawChallenge : LandmarkItem
{
    public override RGD_LandmarkItem GetSave()
    {
        var script = GetComponent<ClawChallenge>();

        if (script != null)
        {
            return script.GetRGDSave(); 
        }

        Debug.LogError("Can't save clawchallenge, could not find ClawChallengeScript next to landmarkitem");
        return null;
    }
}
