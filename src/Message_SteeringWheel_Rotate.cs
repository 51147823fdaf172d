/*
 * Carries a wheel rotation value: a raw mouse delta when a client sends it to the host, or the
 * host's clamped target angle when broadcast.
 */
using System;

[Serializable]
public class Message_SteeringWheel_Rotate : Message_NetworkBehaviour_ID
{
	public Message_SteeringWheel_Rotate(Messages type, MonoBehaviour_Network behaviour, uint objectIndex, float rotationDegree) : base(type, behaviour, objectIndex)
	{
		this.rotationDegree = rotationDegree;
	}

	public float rotationDegree;
}
