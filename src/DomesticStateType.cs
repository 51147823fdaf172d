/// <summary>
/// Three domestic state kinds: Landmark, Raft and Water, numbered 0 to 2.
/// </summary>
public enum DomesticStateType
{
	Landmark,
	Raft,
	Water
}
