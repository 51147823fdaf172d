/*
 * Interest point contract: setting and querying occupancy, reachability, and a world position.
 */
using UnityEngine;

public interface IInterestPoint
{
	bool Occupy(bool value);

	bool Occupied();

	bool IsReachable();

	Vector3 GetPoint();
}
