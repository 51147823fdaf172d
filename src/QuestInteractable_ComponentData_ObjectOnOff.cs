/*
 * Sets each non-null listed GameObject to onInteractState, active by default, each time a matching
 * interaction finishes.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestInteractable_ComponentData_ObjectOnOff : QuestInteractable_ComponentData
{
    public GameObject[] gameObjects;
    public bool onInteractState = true;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull)
    {
        base.OnFinishedInteraction(player, atStart, successfull);

        if (gameObjects.ContainsItems())
        {
            foreach (var go in gameObjects)
            {
                if (go != null)
                {
                    go.SetActiveSafe(this.onInteractState);
                }
            }
        }
    }
}
