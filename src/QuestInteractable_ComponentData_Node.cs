/*
 * Describes a path for the move-along-nodes component: a transform to move, ordered nodes with
 * per-segment speeds, and how finely curved segments are sampled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestInteractable_ComponentData_Node : QuestInteractable_ComponentData
{
    [Serializable]
    public class Node
    {
        public float speed = 6;
        public float rotSpeed = 5;
        public Transform transform;
        public float curve;
        public int newStateIndex = -1;

        /// <summary>
        /// A speed or rotSpeed of 0 or less turns that motion off for the segment that starts at
        /// this node.
        /// </summary>
        public bool ShouldMove
        {
            get
            {
                return speed > 0;
            }
        }
        public bool ShouldRotate
        {
            get
            {
                return rotSpeed > 0;
            }
        }
    }

    public Transform transformToMove;
    public List<Node> nodes = new List<Node>();
    public int subPathCount = 7;
    public bool turnOffObjectAtEnd = true;

    public List<Vector3> GetPathBetweenNodes(int nodeIndexA, int nodeIndexB)
    {
        if (nodeIndexA >= 0
            && nodeIndexB >= 0
            && nodeIndexB < this.nodes.Count)
        {
            Node nodeA = this.nodes[nodeIndexA];
            Node nodeB = this.nodes[nodeIndexB];

            List<Vector3> v = new List<Vector3>();

            // A curve of zero or less gives a straight segment made of just the two node
            // positions.
            if (nodeA.curve <= 0.0f)
            {
                v.Add(nodeA.transform.position);
                v.Add(nodeB.transform.position);
                return v;
            }

            // Curved segments sample subPathCount points at t = i/(subPathCount-1), bent by the
            // start node's forward times curve. With 7 points, t runs 0, 1/6, and so on up to 1.
            for (int i = 0; i < this.subPathCount; i++)
            {
                v.Add(Helper.GetBezierCurveValue(nodeA.transform.position, nodeB.transform.position, (nodeA.transform.forward * nodeA.curve), (float)i / (float)(this.subPathCount - 1)));
            }

            return v;
        }

        // Out-of-range indices return null, which the mover treats as a skipped segment.
        return null;
    }
}
