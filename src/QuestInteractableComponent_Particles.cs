/*
 * Runs particle entries through the base dispatch unchanged.
 */
using UnityEngine;

public class QuestInteractableComponent_Particles : QuestInteractableComponentBase<QuestInteractable_ComponentData_Particles>
{

}
