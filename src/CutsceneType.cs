/// <summary>
/// Cutscene types; Utopia is the only member, with value 0.
/// </summary>
public enum CutsceneType
{
	Utopia
}
