/// <summary>
/// A connection consists of two MeshPathBase classes and a MeshPath.
/// They connect two MeshPathBase classes into a path with the MeshPath
/// </summary>
public class MeshPathConnection
{
	public MeshPathBase baseA;
	public MeshPathBase baseB;
	public MeshPath path;

	public MeshPathConnection(MeshPathBase baseA, MeshPathBase baseB, MeshPath path)
	{
		this.baseA = baseA;
		this.baseB = baseB;
		this.path = path;
	}

	public bool IsValid()
	{
		return baseA != null && baseB != null && path != null;
	}
}
