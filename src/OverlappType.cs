/// <summary>
/// Result of the overlap test a block's advanced colliders run against the blocks around it.
/// </summary>
public enum OverlappType
{
	None,
	Overlapp,
	Overlapp_Same
}
