/*
 * Fails a landmark whose uniqueLandmarkIndex equals that of any other Landmark found, and logs
 * each clash. A target without a Landmark passes.
 */
using UnityEngine;

public class Fixer_Component_DuplicateLandmarkIndex : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        //can't have duplicate indices
        Landmark l = target.GetComponent<Landmark>();
        bool success = true;
        if (l != null)
        {
            var landmarks = FindAllLandmarks();

            foreach (var l2 in landmarks)
            {
                if (l != l2)
                    if (l.uniqueLandmarkIndex == l2.uniqueLandmarkIndex)
                    {
                        Debug.LogError("WARNING: " + l.transform.name + " has the same unique landmark index as " + l2.transform.name + "Index: " + l.uniqueLandmarkIndex);
                        success = false;
                    }
            }
        }
        return success;
    }

    public override bool DoFix(Transform target)
    {
        return true;
    }

    public Landmark[] FindAllLandmarks()
    {
        // FindObjectsOfType returns only active objects in loaded scenes, so inactive landmarks
        // are never compared.
        return UnityEngine.Object.FindObjectsOfType<Landmark>();
    }

}
