/*
 * Carries one paddle stroke over the network: a splash position, a facing direction and a force,
 * added to the base message's type and behaviour. Each vector is kept as three float fields, and
 * the properties pack and unpack them.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Paddle : Message_NetworkBehaviour
{
	public Vector3 Position
	{
		get
		{
			return new Vector3(xPos, yPos, zPos);
		}
		set
		{
			xPos = value.x;
			yPos = value.y;
			zPos = value.z;
		}
	}

	[SerializeField]
	private float xPos;

	[SerializeField]
	private float yPos;

	[SerializeField]
	private float zPos;

	public Vector3 Direction
	{
		get
		{
			return new Vector3(xDir, yDir, zDir);
		}
		set
		{
			xDir = value.x;
			yDir = value.y;
			zDir = value.z;
		}
	}

	[SerializeField]
	private float xDir;

	[SerializeField]
	private float yDir;

	[SerializeField]
	private float zDir;

	public float paddleForce;

	public Message_Paddle(Messages type, MonoBehaviour_Network behaviour, Vector3 position, Vector3 direction, float paddleForce)
		: base(type, behaviour)
	{
		Position = position;
		Direction = direction;
		this.paddleForce = paddleForce;
	}
}
