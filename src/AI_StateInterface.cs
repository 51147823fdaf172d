/// <summary>
/// Contract for AI states: an initialization call plus enter and exit hooks.
/// </summary>
public interface AI_StateInterface
{
	void InitializeState();

	void OnEnterState();

	void OnExitState();
}
