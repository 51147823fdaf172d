/*
 * Fails a landmark when the first Terrain found underneath, inactive ones included, does not draw
 * instanced, and logs its name. A landmark without a terrain passes, and DoFix changes nothing.
 */
using UnityEngine;

public class Fixer_Component_LandmarkTerrain : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        /// Do we have Terrain? and is GPU Instanced
        var terrain = target.GetComponentInChildren<Terrain>(true);
        if (terrain != null)
        {
            if (!terrain.drawInstanced)
                Debug.LogError("Terrain is not set to draw instanced" + target.transform.name + terrain.transform.name);

            return terrain.drawInstanced;
        }

        return true;
    }

    public override bool DoFix(Transform target)
    {
        return true;
    }
}
