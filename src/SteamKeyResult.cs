/// <summary>
/// Possible outcomes of checking a key: valid, one of three rejections, or an error.
/// </summary>
public enum SteamKeyResult
{
	Valid,
	WrongFormat,
	NoMatch,
	NoKeysAvailable,
	Error
}
