/*
 * Moves a transform along a chain of nodes when an interaction succeeds. Each successful entry
 * starts a coroutine through CoroutineManager and replaces any move this component still has
 * running. At-start runs snap through each segment instead of animating it. Segments come from the
 * entry's GetPathBetweenNodes, node state indices go to questEvent as the chain reaches them, and
 * the object can be deactivated at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestInteractableComponent_MoveAlongNodes : QuestInteractableComponentBase<QuestInteractable_ComponentData_Node>
{
    [SerializeField]
    private QuestEventBase questEvent;

    /// <summary>
    /// Only one move runs per component, whichever entry started it.
    /// </summary>
    private Coroutine moveRoutine;

    private void OnDrawGizmos()
    {
        if (this.dataComponents == null || this.dataComponents.Count == 0)
        {
            return;
        }

        var metaData = this.dataComponents[0];

        if (metaData != null
            && metaData.transformToMove != null
            && metaData.nodes != null
            && metaData.nodes.Count > 0
            && metaData.nodes[0] != null
            && metaData.nodes[0].transform != null)
        {
            // Editor gizmo: an arrow from the first entry's moving transform to its first node.
            Helper.DrawArrowPath(metaData.transformToMove.position, metaData.nodes[0].transform.position, Color.yellow, 1.0f);
        }

        foreach (var data in this.dataComponents)
        {
            for (int i = 0; i < data.nodes.Count - 1; i++)
            {
                var nodeData = data.nodes[i];
                var nextNode = data.nodes[i + 1];
                if (nodeData != null
                    && nextNode != null
                    && nodeData.transform != null && nextNode.transform != null)
                {

                }
            }
        }
    }

    protected override void FinishInteractionWithData(QuestInteractable_ComponentData_Node data, Network_Player player, bool atStart, bool successfull)
    {
        base.FinishInteractionWithData(data, player, atStart, successfull);

        // Failed interactions never move anything.
        if (successfull)
        {
            if (moveRoutine != null)
            {
                CoroutineManager.Singleton.StopCoroutine(moveRoutine);
                moveRoutine = null;
            }

            moveRoutine = CoroutineManager.Singleton.AddCoroutine(MoveAlongWaypoints(data, atStart));
        }
    }

    private IEnumerator MoveAlongWaypoints(QuestInteractable_ComponentData_Node data, bool instant)
    {
        if (data.nodes == null || data.nodes.Count == 0)
        {
            yield break;
        }

        int currentWaypointIndex = 0;
        Transform transformToMove = data.transformToMove;

        // Walks the segments from node i to node i+1, so four nodes give segments 0-1, 1-2 and
        // 2-3. The last node is only a destination, and its own settings are not read.
        while (currentWaypointIndex < data.nodes.Count - 1)
        {
            var node = data.nodes[currentWaypointIndex];

            if (node == null)
            {
                currentWaypointIndex++;
                continue;
            }

            //change state in case we are a long way point
            if (node.newStateIndex >= 0)
            {
                // The state index is set when a segment starts, before any movement toward the
                // next node.
                this.questEvent.SetNewObjectStateIndex(node.newStateIndex);
            }

            var path = data.GetPathBetweenNodes(currentWaypointIndex, currentWaypointIndex + 1);
            if (path == null)
            {
                // Out-of-range indices skip the segment after waiting one frame.
                currentWaypointIndex++;
                yield return null;
                continue;
            }

            if (!instant)
            {
                // Each path point is chased frame by frame, using speed and rotSpeed from the node
                // at the start of the segment. With speed 6 at 60 fps a step is 0.1 units, so a
                // point 1 unit away takes about 10 frames.
                for (int i = 0; i < path.Count; i++)
                {
                    var nextWaypoint = path[i];
                    Vector3 dir = nextWaypoint - transformToMove.position;

                    //if we are rotating towards it, we need to rotate it Horizontal only, 
                    //because of this exact check and to stop it from swinging up or down
                    dir.y = 0;

                    if (node.ShouldMove)
                    {
                        transformToMove.position = Vector3.MoveTowards(transformToMove.position, nextWaypoint, Time.deltaTime * node.speed);
                    }
                    if (node.ShouldRotate)
                    {
                        transformToMove.rotation = Quaternion.Slerp(transformToMove.rotation, Quaternion.LookRotation(dir), Time.deltaTime * node.rotSpeed);
                    }

                    // A node that neither moves nor rotates counts as arrived at once. A moving
                    // node must get within 0.01 units, and a rotate-only node within 5 degrees of
                    // the flattened direction.
                    bool isPosCorrect = !node.ShouldMove && !node.ShouldRotate;
                    if (node.ShouldMove)
                    {
                        if (Vector3.Distance(transformToMove.position, nextWaypoint) < 0.01f)
                        {
                            isPosCorrect = true;
                        }
                    }
                    else if (node.ShouldRotate && Mathf.Abs(Vector3.Angle(transformToMove.forward, dir)) < 5.0f)
                    {
                        isPosCorrect = true;
                    }

                    if (!isPosCorrect)
                    {
                        //if the position is not correct, we want to do this step again
                        i--;
                    }

                    yield return null;
                }
            }
            else
            {
                // Instant mode snaps to the final path point. With two or more points it also
                // faces along the last sub-step, flattened to the horizontal.
                var lastNode = path[path.Count - 1];
                transformToMove.position = lastNode;

                if (path.Count > 1)
                {
                    var secondtolastNode = path[path.Count - 2];
                    Vector3 dir = lastNode - secondtolastNode;
                    //if we are rotating towards it, we need to rotate it Horizontal only, 
                    //because of this exact check and to stop it from swinging up or down
                    dir.y = 0;

                    transformToMove.rotation = Quaternion.LookRotation(dir);
                }
            }

            currentWaypointIndex++;
            yield return null;
        }

        if (data.turnOffObjectAtEnd)
        {
            // Deactivation happens after the last segment, for instant runs as well.
            transformToMove.gameObject.SetActiveSafe(false);
        }
    }
}
