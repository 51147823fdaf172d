/// <summary>
/// Three choices of when a quest interactable triggers: on success, on failure, or on both.
/// </summary>
public enum QuestInteractable_TriggeredAt
{
	TRIGGER_SUCCESS,
	TRIGGER_FAIL,
	TRIGGER_BOTH
}
