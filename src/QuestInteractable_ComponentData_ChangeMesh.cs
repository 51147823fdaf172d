/*
 * Replaces the mesh filter's shared mesh with newMesh each time a matching interaction finishes,
 * whatever the success or start flags are.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestInteractable_ComponentData_ChangeMesh : QuestInteractable_ComponentData
{
    public MeshFilter meshFilter;
    public Mesh newMesh;

    public override void OnFinishedInteraction(Network_Player player, bool atStart, bool successfull)
    {
        base.OnFinishedInteraction(player, atStart, successfull);

        this.meshFilter.sharedMesh = this.newMesh;
    }
}
