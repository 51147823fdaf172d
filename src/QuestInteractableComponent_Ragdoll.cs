/*
 * Runs ragdoll entries through the base dispatch unchanged.
 */
using UnityEngine;

public class QuestInteractableComponent_Ragdoll : QuestInteractableComponentBase<QuestInteractable_ComponentData_RagdollComponent>
{

}
