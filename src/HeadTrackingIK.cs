/*
 * Turns a chain of bones toward a target point after animation has posed them, and can also turn a
 * root toward targets that are too far to the side. Each LateUpdate computes a fade weight, picks
 * the point to look at, may start a timed snap turn of snapRotationRoot, then rotates every bone's
 * up axis toward that point. HeadTrackingOn and HeadTrackingOff only set fade state. With snap
 * turning off, targets beyond maxTrackAngle of the last bone, treated as the head, are replaced by
 * a frozen point that blends back once the target is reachable.
 */
using UnityEngine;

[RequireComponent(typeof(Animator)), ExecuteInEditMode]
public class HeadTrackingIK : MonoBehaviour
{
	public Transform target;
	public float maxTrackAngle = 90f;
	public Bone[] bones;
	public Transform snapRotationRoot;
	public Vector3 snapRotationForward = Vector3.forward;
	public Vector3 snapRotationUp = Vector3.up;
	public bool allowSnapRotation = true;
	/// <summary>
	/// Overwritten every LateUpdate from the fade state, so any value set from outside lasts only
	/// one frame.
	/// </summary>
	public float weight = 1f;

	private bool startEnabled;
	private bool startAllowSnapRotation;
	private Quaternion startRotation;

	private const float snapRotationDuration = 0.3f;
	private const float weightFadeDuration = 0.4f;
	private const float blendToValidDuration = 0.5f;
	/// <summary>
	/// Smallest distance, in world units, allowed between the head bone and a blended recovery
	/// point.
	/// </summary>
	private const float minHeadOffset = 0.8f;

	private Vector3 lastTrackPosition;
	/// <summary>
	/// Holds the point frozen when the target became unreachable; null while tracking normally.
	/// </summary>
	private Vector3? lastValidTrackPosition;
	private Vector3? startForwardLookPosition;
	/// <summary>
	/// A value of -1 means the blend back from the frozen point has not started.
	/// </summary>
	private float recoveredTrackTime = -1f;

	private Quaternion fromRotation;
	private Quaternion toRotation;
	private float rotationTime;

	private bool fadingIn;
	private float fadeTargetTime;

	private void Start()
	{
		snapRotationForward.Normalize();
		snapRotationUp.Normalize();
		if (snapRotationRoot != null)
		{
			fromRotation = snapRotationRoot.localRotation;
			toRotation = snapRotationRoot.localRotation;
		}
	}

	private void LateUpdate()
	{
		var target = this.target;


		// fadeTime falls from 1 to 0 over 0.4 seconds after fadeTargetTime is set, and SmoothStep
		// maps that to a weight rising from 0 to 1; 0.2 seconds in gives 0.5. Fading out inverts
		// this.
		var fadeTime = Mathf.Clamp01((fadeTargetTime - Time.time) / weightFadeDuration);
		weight = Mathf.SmoothStep(1f, 0f, fadeTime);
		if (!fadingIn) weight = 1f - weight;
		// Only in play mode does a finished fade-out disable the component.
		if (Application.isPlaying && !fadingIn && weight <= 0f)
		{
			enabled = false;
		}

		if (target == null)
			return;

		var position = target.position;
		if (!allowSnapRotation)
		{
			position = AdjustFinalPositionAfterMaxAngle(target);
		}

		if (allowSnapRotation && snapRotationRoot != null)
		{
			// Blend snap rotation
			var rotationDelta = Mathf.Clamp01((Time.time - rotationTime) / snapRotationDuration);
			snapRotationRoot.localRotation = Quaternion.Slerp(fromRotation, toRotation, rotationDelta);

			var snapNormal = snapRotationRoot.rotation * snapRotationUp;
			var lookForward = ProjectVectorOnPlane(snapNormal, snapRotationRoot.rotation * snapRotationForward).normalized;
			var lookTowardsTarget = ProjectVectorOnPlane(snapNormal, position - snapRotationRoot.position).normalized;
			// Both directions are flattened onto the plane perpendicular to the root's up axis.
			// With maxTrackAngle 90, a target at 120 degrees starts a 0.3 second turn of 120
			// degrees.
			var difference = Vector3.SignedAngle(lookForward, lookTowardsTarget, snapRotationRoot.up);

			if (Mathf.Abs(difference) > maxTrackAngle)
			{
				// Starting from the current, possibly mid-blend, rotation avoids a jump when a new
				// snap begins before the last one ends.
				fromRotation = snapRotationRoot.localRotation;
				toRotation = snapRotationRoot.localRotation * Quaternion.AngleAxis(difference, snapRotationUp);
				rotationTime = Time.time;
			}
		}
		lastTrackPosition = position;

		for (var i = 0; i < bones.Length; i++)
		{
			if (bones[i].bone == null)
				continue;

			// Despite its name, targetRotation is a world point: the look position shifted by the
			// bone's offset expressed in the bone's frame.
			var targetRotation = position + bones[i].bone.rotation * bones[i].offset;
			var totalup = bones[i].bone.rotation * bones[i].upAxis;
			var anticipatedLookDirection = targetRotation - bones[i].bone.position;
			var cross = Vector3.Cross(totalup, anticipatedLookDirection);
			var angle = Vector3.Angle(totalup, anticipatedLookDirection);
			// Rotating about the cross product by the angle between the two vectors aligns upAxis
			// with the look direction, and weights below 1 turn only part of the way.
			bones[i].bone.Rotate(cross, angle * bones[i].weight * weight, Space.World);
		}
	}

	/// <summary>
	/// Must run before ResetToStartState, and both need snapRotationRoot set.
	/// </summary>
	public void InitializeStartState()
	{
		startEnabled = enabled;
		startAllowSnapRotation = allowSnapRotation;
		startRotation = snapRotationRoot.localRotation;
	}

	public void ResetToStartState()
	{
		enabled = startEnabled;
		allowSnapRotation = startAllowSnapRotation;
		snapRotationRoot.localRotation = startRotation;
	}

	public void EnableSnapRotation()
	{
		allowSnapRotation = true;
	}

	public void HeadTrackingOn()
	{
		fadingIn = true;
		// A new fade starts only from disabled; while already enabled, only fadingIn flips against
		// the running fade time.
		if (!enabled) fadeTargetTime = Time.time + weightFadeDuration;
		enabled = true;

		if (!startForwardLookPosition.HasValue)
		{
			var boneUp = bones[bones.Length-1].bone.rotation * bones[bones.Length-1].upAxis;
			// Computed once, as a point 2 units along the head bone's up axis that serves as a
			// neutral look point.
			startForwardLookPosition = bones[bones.Length-1].bone.position + boneUp * 2f;
			lastTrackPosition = startForwardLookPosition.Value;
		}

		// When tracking restarts from zero weight toward an unreachable target, frozen state is
		// dropped so the head starts from the forward look point.
		if (target != null && !IsAngleSolvable(target) && weight <= 0f)
		{
			lastValidTrackPosition = null;
			lastTrackPosition = startForwardLookPosition.Value;
		}
	}

	public void HeadTrackingOff()
	{
		fadingIn = false;
		fadeTargetTime = Time.time + weightFadeDuration;
	}

	private Vector3 AdjustFinalPositionAfterMaxAngle(Transform target)
	{
		if (IsAngleSolvable(target))
		{
			if (lastValidTrackPosition != null)
			{
				// The first reachable frame only stamps the time and keeps the frozen point;
				// blending begins on the next frame.
				if (recoveredTrackTime == -1f)
				{
					recoveredTrackTime = Time.time;
					return lastValidTrackPosition.Value;
				}

				var headBonePosition = bones[bones.Length-1].bone.position;

				// The blend takes 0.5 seconds, so 0.25 seconds after recovery the point is halfway
				// from the frozen point to the target.
				var delta = Mathf.Clamp01((Time.time - recoveredTrackTime) / blendToValidDuration);
				var blendedPosition = Vector3.Lerp(lastValidTrackPosition.Value, target.position, delta);
				if (Vector3.Distance(blendedPosition, headBonePosition) < minHeadOffset)
				{
					// A point that passes closer than 0.8 units to the head is pushed out to 0.8
					// units along the same direction.
					blendedPosition = headBonePosition + (blendedPosition - headBonePosition).normalized * minHeadOffset;
				}

				if (delta >= 1f)
				{
					lastValidTrackPosition = null;
				}

				return blendedPosition;
			}

			return target.position;
		}

		// On the first unreachable frame, this freezes the last used point and resets the recovery
		// stamp; later frames keep returning that point.
		if (lastValidTrackPosition == null)
		{
			recoveredTrackTime = -1f;
			lastValidTrackPosition = lastTrackPosition;
		}

		return lastValidTrackPosition.Value;
	}

	/// <summary>
	/// Compares the head bone's up axis with the direction to the target; a missing head bone
	/// counts as unsolvable.
	/// </summary>
	private bool IsAngleSolvable(Transform target)
	{
		var lastIndex = (bones.Length-1);
		if (bones[lastIndex].bone != null)
		{
			var up = bones[lastIndex].bone.rotation * bones[lastIndex].upAxis;
			var towards = (target.position - bones[lastIndex].bone.position);
			var angle = Vector3.Angle(up, towards);
			return angle < maxTrackAngle;
		}

		return false;
	}

	private static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector)
	{
		return vector - Vector3.Dot(vector, planeNormal) * planeNormal;
	}

	[System.Serializable]
	public class Bone
	{
		public Transform bone;
		[Range(0f, 1f)]
		public float weight;
		public Vector3 offset;
		public Vector3 upAxis = Vector3.forward;
	}
}
