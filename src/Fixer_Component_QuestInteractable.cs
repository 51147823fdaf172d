/*
 * Fails when any object under the target carries more than one QuestEventBase component.
 * Components are counted on each object alone, so single components on separate children do not
 * fail.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fixer_Component_QuestInteractable : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        var success = true;

        //get all quest interactables

        var allQuestInteractables = new List<QuestEventBase>();

        target.GetComponentsInChildrenRecursively<QuestEventBase>(ref allQuestInteractables);

        foreach (var thing in allQuestInteractables)
        {
            if (thing.GetComponents<QuestEventBase>().Length > 1)
            {
                Debug.LogError(thing.transform.name + " has more then 1 quest interactable component!");
                success = false;
            }
        }

        return success;
    }

    public override bool DoFix(Transform target)
    {
        return true;
    }
}
