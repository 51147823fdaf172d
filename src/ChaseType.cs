/// <summary>
/// Chase modes in which each name extends the previous one: Move, MoveLook, MoveLookObstacle.
/// </summary>
public enum ChaseType
{
	Move,
	MoveLook,
	MoveLookObstacle
}
