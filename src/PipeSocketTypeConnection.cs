/// <summary>
/// Plain pair of socket types, one input and one output, allowed to connect.
/// </summary>
public class PipeSocketTypeConnection
{
	public PipeSocketType input;

	public PipeSocketType output;

	public PipeSocketTypeConnection(PipeSocketType input, PipeSocketType output)
	{
		this.input = input;
		this.output = output;
	}
}
