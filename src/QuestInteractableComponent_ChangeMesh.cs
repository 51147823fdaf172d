/*
 * Runs mesh-swap entries through the base dispatch unchanged.
 */
using UnityEngine;

public class QuestInteractableComponent_ChangeMesh : QuestInteractableComponentBase<QuestInteractable_ComponentData_ChangeMesh>
{

}
