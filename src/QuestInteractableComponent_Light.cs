/*
 * Runs light entries through the base dispatch unchanged.
 */
using UnityEngine;

public class QuestInteractableComponent_Light : QuestInteractableComponentBase<LightComponentData>
{

}
