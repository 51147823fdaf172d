/*
 * A placement message that also carries a float length. All other values go unchanged to the base
 * placement message.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

[Serializable]
public class Message_BlockCreator_PlaceBlock_DetailPlank : Message_BlockCreator_PlaceBlock
{
	public float length;

	public Message_BlockCreator_PlaceBlock_DetailPlank(Messages type, MonoBehaviour_Network behaviour, int buildableUniqueIndex, uint blockObjectIndex, uint networkedObjectIndex, uint networkedBehaviourIndex, Vector3 localPosition, Vector3 localEuler, int hotSlotIndex, DPS dpsType, float length) : base(type, behaviour, buildableUniqueIndex, blockObjectIndex, networkedObjectIndex, networkedBehaviourIndex, localPosition, localEuler, hotSlotIndex, dpsType)
	{
		this.length = length;
	}
}
