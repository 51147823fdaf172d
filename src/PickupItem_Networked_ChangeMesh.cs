/*
 * Swaps a mesh and toggles a collider to match whether the pickup object is active, running after
 * every pickup and every restore.
 */
using UnityEngine;

/// <summary>
/// If one real mesh is used as the visualization for pickups, use this script
/// to manage the mesh and the collider state
/// </summary>
public class PickupItem_Networked_ChangeMesh : PickupItem_Networked
{
    [SerializeField]
    MeshFilter meshFilter;
    [SerializeField]
    Mesh defaultMesh;
    [SerializeField]
    Mesh pickedUpMesh;

    [SerializeField]
    Collider pickupCollider;

    /// <summary>
    /// In the editor, fills defaultMesh from the filter's current mesh when defaultMesh has not
    /// been set.
    /// </summary>
    private void OnValidate()
    {
        if (defaultMesh == null)
            if (meshFilter != null)
                GrabDefaultMeshFromFilter();
    }

    void GrabDefaultMeshFromFilter()
    {
        if (meshFilter != null)
        {
            defaultMesh = meshFilter.sharedMesh;
        }
    }

    public override void HandleOnPickedUp()
    {
        base.HandleOnPickedUp();
        RefreshMesh();
    }

    public override void OnRestored()
    {
        base.OnRestored();
        RefreshMesh();
    }

    /// <summary>
    /// An active object shows defaultMesh and enables the collider; an inactive one shows
    /// pickedUpMesh and disables it. The mesh is left alone unless both the filter and pickedUpMesh
    /// are assigned.
    /// </summary>
    void RefreshMesh()
    {
        if (gameObject == null)
            return;

        if (meshFilter != null && pickedUpMesh != null)
        {
            Mesh currentMesh = (gameObject.activeSelf ? defaultMesh : pickedUpMesh);
            meshFilter.sharedMesh = currentMesh;
        }

        if (pickupCollider != null)
            pickupCollider.enabled = gameObject.activeSelf;
    }
}
