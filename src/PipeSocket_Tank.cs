/// <summary>
/// A pipe socket on a tank: the pipe network moves liquid between the tanks of its sockets.
/// </summary>
public class PipeSocket_Tank : PipeSocket
{
	public Tank connectedTank;
}
