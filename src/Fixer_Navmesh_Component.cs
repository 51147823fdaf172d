/*
 * Checks that the target or one of its children has a NavMeshSurface with baked navMeshData, and
 * logs an error on the target object if not; the fix step changes nothing and reports success.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class Fixer_Navmesh_Component : Fixer_Component_ABS
{
    public override bool DoFix(Transform target)
    {
        return true;
    }

    public override bool DoCheck(Transform target)
    {
        bool check = false;

        // The true argument makes inactive children count as well.
        NavMeshSurface navmeshSurface = target.GetComponentInChildren<NavMeshSurface>(true);
        if (navmeshSurface != null && navmeshSurface.navMeshData != null)
        {
            check = true;
        }


        if (!check)
        {
            Debug.LogError("Navmesh is null or navmeshData on target is missing" + target.transform.name, target.gameObject);
        }

        return check;
    }
}
