/// <summary>
/// Build error codes, with None first at value 0 and UnKnown last.
/// </summary>
public enum BuildError
{
	None,
	PositionOccupied,
	PositionOccupied_Same,
	NotStable,
	NoResources,
	InMenu,
	InWater,
	UnKnown
}
