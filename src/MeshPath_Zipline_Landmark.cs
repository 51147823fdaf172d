/*
 * A zipline whose endpoints are two scene transforms instead of placed blocks. It builds its mesh
 * on enable when none exists, and the gizmo preview recomputes the points from the same slack and
 * point limits.
 */
using UnityEngine;

public class MeshPath_Zipline_Landmark : MeshPath_Zipline
{
    [SerializeField] private Transform pointA;
    [SerializeField] private Transform pointB;

    [SerializeField] private int minPoints = 8;
    [SerializeField] private int maxPoints = 20;
    [SerializeField] private float slack = -0.5f;

    public Vector3 LocalPointA { get { return transform.InverseTransformPoint(pointA.transform.position); } }
    public Vector3 LocalPointB { get { return transform.InverseTransformPoint(pointB.transform.position); } }


    protected override void OnDrawGizmos()
    {
        if (drawGizmoPoints && pointA != null && pointB != null)
        {
            // Recomputed on each gizmo draw so the preview follows moved endpoints.
            points = MeshPath.CreatePointsForPath(LocalPointA, LocalPointB, slack, minPoints, maxPoints);
        }
        else
        {
            points = null;
        }

        base.OnDrawGizmos();
    }

    private void OnEnable()
    {
        // Builds only when the shared mesh is empty, so re-enabling does not rebuild an existing
        // path.
        if (meshFilter.sharedMesh == null && pointA != null && pointB != null)
        {
            CreatePath(pointA.position, pointB.position, slack, false, minPoints, maxPoints);
        }
    }

    private void ForceCreatePath()
    {
        // Uses the default point limits, not the serialized minPoints and maxPoints.
        CreatePath(pointA.position, pointB.position, slack, false);
    }
}
