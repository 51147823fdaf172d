/*
 * Runs inventory-reward entries through the base dispatch unchanged.
 */
using UnityEngine;

public class QuestInteractableComponent_Inventory : QuestInteractableComponentBase<QuestInteractable_ComponentData_Inventory>
{

}
