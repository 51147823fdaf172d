/*
 * Carries a drop request or broadcast with the world point to drop at, held as three separate
 * floats; the Position property packs them into and unpacks them from a Vector3.
 */
using Steamworks;
using UnityEngine;

[System.Serializable]
public class Message_StopCarryPosition : Message_NetworkBehaviour_ID_SteamID
{
	public float positionX;

	public float positionY;

	public float positionZ;

	public Vector3 Position
	{
		get
		{
			return new Vector3(positionX, positionY, positionZ);
		}
		set
		{
			positionX = value.x;
			positionY = value.y;
			positionZ = value.z;
		}
	}

	public Message_StopCarryPosition(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID, Vector3 position)
		: base(type, behaviour, networkID_ObjectIndex, steamID)
	{
		Position = position;
	}
}
