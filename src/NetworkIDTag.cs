/// <summary>
/// A tag a network ID can carry: none, or ChickenEgg.
/// </summary>
public enum NetworkIDTag
{
	None,
	ChickenEgg
}
