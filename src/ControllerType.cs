/// <summary>
/// Two controller kinds: Ground (0) and Water (1).
/// </summary>
public enum ControllerType
{
	Ground,
	Water
}
