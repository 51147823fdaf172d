/*
 * Where Helper.GetClosestPointOnNavMeshInDirectionTo looks for navmesh along the line to the target:
 * the last point before it, or the first point past it (a charge that runs through the player).
 */
public enum NavCheckType
{
	BEFORE,
	AFTER
}
