/*
 * Network request to collect one pickup, identified by the pickup's object index alongside the
 * collector's index held by the base.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_ItemCollectorCollect : Message_NetworkBehaviour_ID
{
    public Message_ItemCollectorCollect(Messages type, MonoBehaviour_Network behaviour, PickupItem_Networked pickupNetworked, uint objectIndex) : base(type, behaviour, objectIndex)
    {
        this.pickupNetworkObjectIndex = pickupNetworked.ObjectIndex;
    }

    public uint pickupNetworkObjectIndex;
}
