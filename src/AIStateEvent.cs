/// <summary>
/// Names the two state transition events: EnterState (0) and ExitState (1).
/// </summary>
public enum AIStateEvent
{
	EnterState,
	ExitState
}
