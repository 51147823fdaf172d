/// <summary>
/// Ambient sound kinds a SubregionComponent_Sound lists; None is the only value declared.
/// </summary>
public enum SubregionComponent_SoundType
{
	None
}
