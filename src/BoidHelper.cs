using UnityEngine;

/*
 * The directions a boid tries when its way ahead is blocked (AI_Movement.ObstacleRays), in local
 * space: points spread evenly over a sphere along a golden-angle spiral, starting straight ahead
 * (+z) and turning further away with each index, so the first free one is the smallest turn.
 */
public static class BoidHelper
{
	private const int directionCount = 300;

	public static readonly Vector3[] directions = MakeDirections();

	private static Vector3[] MakeDirections()
	{
		Vector3[] result = new Vector3[directionCount];
		float goldenAngle = Mathf.PI * (3f - Mathf.Sqrt(5f));
		for (int i = 0; i < directionCount; i++)
		{
			float z = 1f - 2f * i / (directionCount - 1);
			float radius = Mathf.Sqrt(1f - z * z);
			float angle = goldenAngle * i;
			result[i] = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, z);
		}
		return result;
	}
}
