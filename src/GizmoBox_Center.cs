/*
 * A box whose center sits at a local offset, turned into world space so rotation and scale move it
 * too; the gizmo is drawn at the same offset.
 */
using UnityEngine;

public class GizmoBox_Center : GizmoBox
{
    public Vector3 centerOffset = Vector3.zero;
    public override Vector3 Center => transform.TransformPoint(centerOffset);

    protected override void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(centerOffset, size);
    }
}
