// Stand-in for UnityEngine.GraphicsBuffer: src/ only names it (a using static); nothing is allocated.
namespace UnityEngine
{
	public sealed class GraphicsBuffer
	{
	}
}
