using UnityEngine;

/*
 * How long this object needs, at a given speed, to reach a point (the shark times its bite
 * animation with it, AI_State_Attack_Entity_Shark).
 */
public class EstimatedTimeToReachPoint : MonoBehaviour
{
	public float TimeBetweenObjects { get; private set; } = float.PositiveInfinity;

	public void RecalculateEstimatedTime(Vector3 point, float speed)
	{
		float distance = Vector3.Distance(transform.position, point);
		TimeBetweenObjects = speed > 0f ? distance / speed : float.PositiveInfinity;
	}
}
