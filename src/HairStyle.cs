/// <summary>
/// Seven hair styles, from Bald (0) to HeadLightAdvanced (6), including hats and lights.
/// </summary>
public enum HairStyle
{
	Bald,
	Full,
	Half,
	CaptainsHat,
	HeadLight,
	MayorHat,
	HeadLightAdvanced
}
