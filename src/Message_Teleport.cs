/*
 * Requests moving a player to a position; the player is addressed by Steam ID through the base
 * class, and the target point is kept as three serialized floats that are rebuilt into a Vector3
 * on each read.
 */
using System;
using UnityEngine;

[global::System.Serializable]
public class Message_Teleport : Message_NetworkBehaviour_SteamID
{
	public Vector3 Position
	{
		get
		{
			return new Vector3(this.posX, this.posY, this.posZ);
		}
		private set
		{
			this.posX = value.x;
			this.posY = value.y;
			this.posZ = value.z;
		}
	}

	public Message_Teleport(Messages type, MonoBehaviour_Network behaviour, Network_Player playerToTeleport, Vector3 position) : base(type, behaviour, playerToTeleport.steamID)
	{
		this.Position = position;
	}

	[SerializeField]
	private float posX;

	[SerializeField]
	private float posY;

	[SerializeField]
	private float posZ;
}
