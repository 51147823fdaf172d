/*
 * Uses a PathCreator curve instead of a straight line: points and rotations come from the curve,
 * and the path length is the curve's own length, so ring count and UVs follow the real distance.
 */
using UnityEngine;
using PathCreation;

[RequireComponent(typeof(PathCreator))]
public class ExtrudeMesh_PathCreator : ExtrudeMesh
{
    PathCreator pathCreator;

    private void OnValidate()
    {
        if (pathCreator == null)
        {
            pathCreator = GetComponent<PathCreator>();
        }
    }

    public override OrientedPoint GetOrientedPoint(float t)
    {
        if (pathCreator == null)
            pathCreator = GetComponent<PathCreator>();
        OrientedPoint op = new OrientedPoint
        {
            pos = pathCreator.path.GetPointAtTime(t, EndOfPathInstruction.Stop), //set position along path
            rot = pathCreator.path.GetRotation(t, EndOfPathInstruction.Stop),//set rotation along path
        };

        return op;
    }

    protected override void SetPathLength()
    {
        if (pathCreator == null)
            pathCreator = GetComponent<PathCreator>();
        pathLength = pathCreator.path.length;
    }
}
