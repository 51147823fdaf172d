/// <summary>
/// What a pipe socket lets through and in which direction.
/// </summary>
public enum PipeSocketType
{
	Input_Fuel,
	Output_Fuel,
	InputOutput_Fuel,
	Input_Water,
	Output_Water
}
