/*
 * Pipe end that carries a socket type, with a shared table of allowed input/output pairs. Fuel
 * input connects to fuel output or fuel input/output, fuel input/output connects to fuel output,
 * and water input connects to water output.
 */
using System.Collections.Generic;

public class PipeSocket : Pipe
{
	public static List<PipeSocketTypeConnection> TypeConnections;

	public PipeSocketType socketType;

	static PipeSocket()
	{
		List<PipeSocketTypeConnection> list = new List<PipeSocketTypeConnection>();
		list.Add(new PipeSocketTypeConnection(PipeSocketType.Input_Fuel, PipeSocketType.Output_Fuel));
		list.Add(new PipeSocketTypeConnection(PipeSocketType.Input_Fuel, PipeSocketType.InputOutput_Fuel));
		list.Add(new PipeSocketTypeConnection(PipeSocketType.InputOutput_Fuel, PipeSocketType.Output_Fuel));
		list.Add(new PipeSocketTypeConnection(PipeSocketType.Input_Water, PipeSocketType.Output_Water));
		TypeConnections = list;
	}
}
