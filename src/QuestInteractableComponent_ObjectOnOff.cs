/*
 * Runs object on/off entries through the base dispatch unchanged.
 */
using UnityEngine;

public class QuestInteractableComponent_ObjectOnOff : QuestInteractableComponentBase<QuestInteractable_ComponentData_ObjectOnOff>
{
}
