/*
 * Packs a freshly spawned treasure point into a network message so a client can rebuild the same
 * point. It carries the point's position relative to its parent, the object indices of the point
 * and of its pickup, the parent's index and the treasure prefab index.
 */
using UnityEngine;
using Steamworks;
using FMODUnity;
using System;

[Serializable]
public class Message_TreasurePointManager_Spawn : Message_NetworkBehaviour_ID
{
	public SerializableVector3 position;
	public uint tpObjectIndex;
	public uint tpPickupObjectIndex;
	public int tpParentObjectIndex;
	public int uniqueTreasureIndex;

    public Message_TreasurePointManager_Spawn(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, TreasurePoint tp) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.position = tp.transform.localPosition;
		this.tpObjectIndex = tp.ObjectIndex;
		this.tpPickupObjectIndex = tp.pickupNetworked.ObjectIndex;
		this.tpParentObjectIndex = tp.GetParentObjectIndex();
        this.uniqueTreasureIndex = tp.uniqueTreasureIndex;
    }
}
