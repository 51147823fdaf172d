/// <summary>
/// Buff kinds for display; each member except None ends in _Bad or _Good.
/// </summary>
public enum BuffDisplayType
{
	None,
	Poison_Bad,
	Hazmat_Good,
	SwimSpeed_Good,
	GroundSpeed_Good,
	OxygenBoost_Good,
	Invurnerable_Good
}
