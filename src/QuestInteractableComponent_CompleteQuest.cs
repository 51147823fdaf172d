/*
 * Runs quest-completion entries through the base dispatch unchanged.
 */
using UnityEngine;

public class QuestInteractableComponent_CompleteQuest : QuestInteractableComponentBase<QuestInteractable_ComponentData_Quest>
{

}
