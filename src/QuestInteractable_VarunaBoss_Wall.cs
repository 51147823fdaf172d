/*
 * A wall the boss interacts with. It turns a particle transform toward the axis from which the
 * boss approached, then sends the networked interaction.
 */
using UnityEngine;

public class QuestInteractable_VarunaBoss_Wall : QuestInteractable
{
	private void OnValidate()
	{
		if (particleRotator == null)
		{
			particleRotator = base.GetComponent<AxisToTransformRotation>();
		}
	}
	public void BossInteract(AI_StateMachine_Animal stateMachine)
	{
		bool flag = false;
		Vector3 vector = particleRotator.GetAxisRotation(out flag, Helper.GetAxisComparedToZOnly(stateMachine.transform, base.transform));
		// The rotation is applied only when the rotator reports a match through flag. The network
		// send happens either way.
		if (flag)
		{
			particleTransformToRotateWithAxis.localRotation = Quaternion.Euler(vector);
		}
		SendOnInteractNetwork();
	}

	public AxisToTransformRotation particleRotator;

	public Transform particleTransformToRotateWithAxis;
}
