/// <summary>
/// Kind of tile in the bitmask system: only tiles of the same kind connect to each other.
/// </summary>
public enum TileBitmaskType
{
	Block,
	Pipe_Fuel,
	Pipe_Water,
	Cropplot_Grass
}
