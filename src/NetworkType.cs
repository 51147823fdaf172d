/// <summary>
/// Kind of networked object: none, or a NetworkIDBehaviour.
/// </summary>
public enum NetworkType
{
	None,
	NetworkIDBehaviour
}
