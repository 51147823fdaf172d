/// <summary>
/// Which key of a binding: MainKey (0) or AltKey (1).
/// </summary>
public enum KeybindKey
{
	MainKey,
	AltKey
}
