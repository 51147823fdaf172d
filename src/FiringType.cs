/// <summary>
/// Two firing types: TYPE_CHARGE (0) and TYPE_CLICK (1).
/// </summary>
public enum FiringType
{
	TYPE_CHARGE,
	TYPE_CLICK
}
