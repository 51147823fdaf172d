/// <summary>
/// Carryable object kinds: None (0) comes before three named objects.
/// </summary>
public enum CarryObjectType
{
	None,
	VarunaBossBarrel,
	UtopiaCogwheel,
	UtopiaBox
}
