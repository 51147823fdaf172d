/*
 * Turns the rudder about its Y axis by the negated wheel Z angle.
 */
using UnityEngine;

public class SteeringWheelRudderRotator : MonoBehaviour
{
	public void RotateRudder(Vector3 euler)
	{
		this.rudderRotationTransform.localEulerAngles = new Vector3(0f, -euler.z, 0f);
	}

	public Transform rudderRotationTransform;
}
