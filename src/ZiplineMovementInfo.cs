/*
 * Tracks which two neighbouring path points a rider is between. It keeps their indices one apart
 * and inside the path, and caches their local positions so the caller can pick a target by speed
 * sign or by which point is nearer the player's forward position.
 */
using UnityEngine;

internal struct ZiplineMovementInfo
{
	public Vector3 lastMovedDirection;

	public Vector3 backwardPosition;
	public Vector3 forwardPosition;
	public Vector3 firstPointPosition;
	public Vector3 lastPointPosition;

	public int backwardPointIndex;
	public int forwardPointIndex;

	/// <summary>
	/// A positive speed makes the hit point the back end of the segment and its successor the
	/// front; otherwise the hit point is the front. For example, index 4 at speed 2 gives 4 and 5,
	/// and at speed -2 gives 3 and 4.
	/// </summary>
	public void SetInfoFromPointIndex(MeshPath_Zipline path, int startPointIndex, float startZiplineSpeed)
	{
		// Round up and down index depending on player rotation and where we hit the zipline.
		if (startZiplineSpeed > 0)
		{
			this.backwardPointIndex = startPointIndex;
			this.forwardPointIndex = startPointIndex + 1;
		}
		else
		{
			this.backwardPointIndex = startPointIndex - 1;
			this.forwardPointIndex = startPointIndex;
		}

		ClampPointIndexesWithinPath(path);

		path.GetLocalPointPositionFromIndex(backwardPointIndex, ref backwardPosition);
		path.GetLocalPointPositionFromIndex(forwardPointIndex, ref forwardPosition);
	}

	public void IncrementIndex(MeshPath_Zipline path, bool forward)
	{
		if (forward)
		{
			forwardPointIndex++;
			backwardPointIndex++;
		}
		else
		{
			forwardPointIndex--;
			backwardPointIndex--;
		}

		ClampPointIndexesWithinPath(path);

		path.GetLocalPointPositionFromIndex(backwardPointIndex, ref backwardPosition);
		path.GetLocalPointPositionFromIndex(forwardPointIndex, ref forwardPosition);
	}

	public Vector3 GeLocalTargetPositionFromSpeed(float ziplineSpeed)
	{
		if (ziplineSpeed > 0)
			return forwardPosition;
		return backwardPosition;
	}

	public Vector3 GetLocalTargetPositionFromPlayerRotation(Vector3 playerForwardPos)
	{
		if (Vector3.Distance(playerForwardPos, forwardPosition) <= Vector3.Distance(playerForwardPos, backwardPosition))
		{
			return forwardPosition;
		}
		else
		{
			return backwardPosition;
		}
	}

	/// <summary>
	/// Shifts the pair back inside the path and keeps the two indices adjacent. With 6 points,
	/// indices 5 and 6 become 4 and 5, and indices -1 and 0 become 0 and 1.
	/// </summary>
	private void ClampPointIndexesWithinPath(MeshPath_Zipline path)
	{
		if (forwardPointIndex >= path.points.Count)
		{
			forwardPointIndex = path.points.Count - 1;
			backwardPointIndex = forwardPointIndex - 1;
		}
		else if (backwardPointIndex < 0)
		{
			backwardPointIndex = 0;
			forwardPointIndex = 1;
		}
	}
}
