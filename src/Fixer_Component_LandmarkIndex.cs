/*
 * Checks that the number at the end of a landmark's NavMeshSurface object name equals the number
 * its scene name starts with, before the first '#'. A target with no surface underneath passes,
 * and a mismatch is logged with both indices. DoFix changes nothing and reports true.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fixer_Component_LandmarkIndex : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        return IsCorrectIndexNavMeshIndexComparedToSceneName(target);

    }

    public override bool DoFix(Transform target)
    {
        return true;
    }

    /// <summary>
    /// Checks if the navmesh has the same index prefix compared to the scenename
    /// </summary>
    bool IsCorrectIndexNavMeshIndexComparedToSceneName(Transform target)
    {
        bool success = false;
        var navMeshSurface = target.GetComponentInChildren<UnityEngine.AI.NavMeshSurface>(true);
        // The scene name is only parsed when there is a surface, so int.Parse throws there if the
        // part before '#' is not an integer.
        int sceneIndex = 0;

        int navMeshSurfaceIndex = 0;
        if (navMeshSurface != null)
        {
            sceneIndex = GetSceneIndexFromSceneName(target);
            ///if there is a surface but scene index is different
            string navDigits = GetStringIntAtEndofString(navMeshSurface.gameObject.name);
            navMeshSurfaceIndex = navDigits.Length > 0 ? GetNavmeshObjectNameFromTransformName(navMeshSurface) : 0;

            // Example: scene "12#Beach" gives 12 and a surface named "NavMesh12" gives 12, so the
            // check passes.
            if (navDigits.Length > 0 && sceneIndex == navMeshSurfaceIndex)
            {
                success = true;
            }
        }
        else
        {
            success = true;
        }


        if (!success)
        {
            Debug.LogError(target.transform.name + " does not have the same name index as its respective scene" + target.gameObject.scene.name + " sceneindex: " + sceneIndex + " navIndex " + navMeshSurfaceIndex);
        }

        return success;
    }

    int GetSceneIndexFromSceneName(Transform target)
    {
        return int.Parse(target.gameObject.scene.name.Split('#')[0]);
    }

    int GetNavmeshObjectNameFromTransformName(UnityEngine.AI.NavMeshSurface surf)
    {

        return int.Parse(GetStringIntAtEndofString(surf.gameObject.name));

    }


    /// <summary>
    /// Walks back from the end, collecting digits until the first non-digit. The stack hands them
    /// back in their original order, so "Nav042" yields "042".
    /// </summary>
    string GetStringIntAtEndofString(string input)
    {
        Stack<char> digitBuffer = new Stack<char>();

        for (int x = input.Length - 1; x >= 0; x--)
        {
            if (!char.IsNumber(input[x])) break;
            digitBuffer.Push(input[x]);
        }

        return new string(digitBuffer.ToArray());
    }
}
