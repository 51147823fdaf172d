using System;
using UnityEngine;

/*
 * Maps a direction axis (as Helper.GetAxisComparedToZOnly gives it) to a rotation set in the
 * inspector, e.g. which way an effect faces depending on the side something came from.
 */
public class AxisToTransformRotation : MonoBehaviour
{
	[Serializable]
	public class AxisRotation
	{
		public Vector3 axis;
		public Vector3 eulerRotation;
	}

	[SerializeField] private AxisRotation[] axisRotations = new AxisRotation[0];

	public Vector3 GetAxisRotation(out bool found, Vector3 axis)
	{
		foreach (AxisRotation axisRotation in axisRotations)
		{
			if (axisRotation.axis == axis)
			{
				found = true;
				return axisRotation.eulerRotation;
			}
		}
		found = false;
		return Vector3.zero;
	}
}
