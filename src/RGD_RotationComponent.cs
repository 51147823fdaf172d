/*
 * Saved rotation of a rotating part (a firework block, a challenge pipe): its local euler angles.
 */
using System;

[Serializable]
public class RGD_RotationComponent
{
	public SerializableVector3 localEulerAngles;

	public RGD_RotationComponent(RotationComponent rotationComponent)
	{
		localEulerAngles = new SerializableVector3(rotationComponent.rotationTransform.localEulerAngles);
	}

	public void RestoreRotational(RotationComponent rotationComponent)
	{
		if (rotationComponent != null)
		{
			rotationComponent.SetRotation(localEulerAngles.Value);
		}
	}
}
