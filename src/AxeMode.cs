/// <summary>
/// Axe modes: None (0), Chopping (1) and RemovingBlock (2).
/// </summary>
public enum AxeMode
{
	None,
	Chopping,
	RemovingBlock
}
