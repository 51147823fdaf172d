/// <summary>
/// Nine DPS values, numbered from Default (0) through Pipe (8).
/// </summary>
public enum DPS
{
	Default,
	Floor,

	Wall,
	Ceiling,
	FloorAndCeiling,
	LongWall,
	RoofStraight45,
	RoofStraight45Inv,
	Pipe
}
