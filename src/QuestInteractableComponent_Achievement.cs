/*
 * Runs achievement entries through the base dispatch without adding behavior.
 */
using UnityEngine;

public class QuestInteractableComponent_Achievement : QuestInteractableComponentBase<QuestInteractable_ComponentData_Achievement>
{

}
