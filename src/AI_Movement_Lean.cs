/*
 * Banks the object around its local Z axis in proportion to how far its world yaw turned since the
 * previous LateUpdate, easing toward that lean a little each frame.
 */
using UnityEngine;

public class AI_Movement_Lean : MonoBehaviour
{
	[SerializeField] float maxLeanAngle = 45f;
	[SerializeField] float maxLeanDelta = 1f;
	[SerializeField] float leanLerpSpeed = 1f;
	[SerializeField] private float rotDelta;
	[SerializeField] private float targetLeanAngle;

	private float previousRot = 0f;
	private void LateUpdate()
	{
		rotDelta = Mathf.DeltaAngle(previousRot, transform.eulerAngles.y);
		float rotDeltaAbs = Mathf.Abs(rotDelta);
		// Turns under 0.25 degrees per frame count as none, so small jitter lets the lean ease
		// back to zero.
		if(rotDeltaAbs < 0.25f)	{rotDelta = rotDeltaAbs = 0f;}
		float rotDeltaNormalized = Mathf.Clamp01( rotDeltaAbs / maxLeanDelta);
		targetLeanAngle = Mathf.Clamp(maxLeanAngle * rotDeltaNormalized, 0f, maxLeanAngle);
		// The lean is opposite in sign to the turn: a positive yaw change gives a negative Z
		// angle.
		if(rotDelta > 0f)	{ targetLeanAngle *= -1;}
		Vector3 angles = transform.localEulerAngles;
		angles.z = Mathf.LerpAngle(angles.z, targetLeanAngle, Time.deltaTime * leanLerpSpeed);
		transform.localEulerAngles = angles;
		previousRot = transform.eulerAngles.y;
	}
}
