/*
 * Network message describing one block placement. It carries the buildable index, object and
 * network indices, hot slot, DPS type, and a position and rotation.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

[Serializable]
public class Message_BlockCreator_PlaceBlock : Message_NetworkBehaviour
{
	/// <summary>
	/// Position and rotation are kept as six separate floats. The LocalPosition and LocalEuler
	/// properties rebuild Vector3 values from them and split them back.
	/// </summary>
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
	public int uniqueBlockIndex;
	public uint blockObjectIndex;
	public uint networkedObjectIndex;
	public uint networkedBehaviourIndex;
	public DPS dpsType;
	public int hotSlotIndex;

	public Vector3 LocalPosition
	{
		get
		{
			return new Vector3(this.posX, this.posY, this.posZ);
		}
		set
		{
			this.posX = value.x;
			this.posY = value.y;
			this.posZ = value.z;
		}
	}

	public Vector3 LocalEuler
	{
		get
		{
			return new Vector3(this.rotX, this.rotY, this.rotZ);
		}
		set
		{
			this.rotX = value.x;
			this.rotY = value.y;
			this.rotZ = value.z;
		}
	}

	public Message_BlockCreator_PlaceBlock(Messages type, MonoBehaviour_Network behaviour, int buildableUniqueIndex, uint blockObjectIndex, uint networkedObjectIndex, uint networkedBehaviourIndex, Vector3 localPosition, Vector3 localEuler, int hotSlotIndex, DPS dpsType) : base(type, behaviour)
	{
		// The buildableUniqueIndex argument is stored as uniqueBlockIndex.
		this.uniqueBlockIndex = buildableUniqueIndex;
		this.blockObjectIndex = blockObjectIndex;
		this.LocalPosition = localPosition;
		this.LocalEuler = localEuler;
		this.dpsType = dpsType;
		this.hotSlotIndex = hotSlotIndex;
		this.networkedObjectIndex = networkedObjectIndex;
		this.networkedBehaviourIndex = networkedBehaviourIndex;
	}
}
