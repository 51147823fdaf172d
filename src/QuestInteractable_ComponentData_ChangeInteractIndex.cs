/*
 * Holds a new state index and an optional target event to apply it to.
 */
using System;

[Serializable]
public class QuestInteractable_ComponentData_ChangeInteractIndex : QuestInteractable_ComponentData
{
    public int newInteractIndex = 0;

    public QuestEventBase target;
}
