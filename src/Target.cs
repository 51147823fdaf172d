/// <summary>
/// Who receives an RPC; callers here pass Other after already applying the change locally.
/// </summary>
public enum Target
{
	All,
	Other
}
