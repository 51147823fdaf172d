/*
 * Network message for one axe hit. It carries the hit point, the hit normal and an optional tree
 * index, and its properties split each vector into three serialized floats.
 */
using Steamworks;
using UnityEngine;

[System.Serializable]
public class Message_AxeHit : Message_NetworkBehaviour_SteamID
{
	[SerializeField]
	private float posX;

	[SerializeField]
	private float posY;

	[SerializeField]
	private float posZ;

	[SerializeField]
	private float rotX;

	[SerializeField]
	private float rotY;

	[SerializeField]
	private float rotZ;

	public Vector3 HitPoint
	{
		get
		{
			return new Vector3(posX, posY, posZ);
		}
		set
		{
			posX = value.x;
			posY = value.y;
			posZ = value.z;
		}
	}

	public Vector3 HitNormal
	{
		get
		{
			return new Vector3(rotX, rotY, rotZ);
		}
		set
		{
			rotX = value.x;
			rotY = value.y;
			rotZ = value.z;
		}
	}

    /// <summary>
    /// -1 means no tree. OnAxeHit sets it only when it hits a tree that is not depleted.
    /// </summary>
    public int treeObjectIndex = -1;

	public Message_AxeHit(Messages type, MonoBehaviour_Network behaviour, CSteamID playerID)
		: base(type, behaviour, playerID)
	{
	}
}
