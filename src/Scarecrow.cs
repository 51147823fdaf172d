/*
 * A scarecrow block whose health is the number of part rigidbodies left, or a fixed 1 when
 * invulnerable. Damage goes through the host. The host broadcasts and removes a part, a client
 * sends a request, and peers remove a part on receipt. A removed part falls away as physics debris
 * and is destroyed after 10 seconds. When no parts remain, the host removes the block after 3
 * seconds. The scarecrow registers with NetworkIDManager on placement and unregisters on
 * destruction.
 */
using System.Collections.Generic;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class Scarecrow : MonoBehaviour_ID_Network, IBlockPlaced
{
    /// <summary>
    /// Parts are taken from the front, so list order is breaking order.
    /// </summary>
    [SerializeField] List<Rigidbody> parts = new List<Rigidbody>();

    public bool invurnerable;
    public BoxCollider mainCollider;

    [SerializeField, EventRef] string eventRef_break;

    [HideInInspector]
    public Block block;

    Raft_Network network;

    bool occupied;

    public bool Destroyed { get { return Health <= 0; } }
    /// <summary>
    /// An invulnerable scarecrow reports 1, so Destroyed never becomes true.
    /// </summary>
    public int Health { get { return invurnerable ? 1 : parts.Count; } }
    public bool Occupied { get { return occupied; } set { occupied = value; } }

    void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        block = GetComponent<Block>();
    }

    protected override void OnDestroy()
    {
        NetworkIDManager.RemoveNetworkID(this);

        base.OnDestroy();
    }

    #region IBlockPlaced
    void IBlockPlaced.OnBlockPlacedInterface()
    {
        NetworkIDManager.AddNetworkID(this);
    }
    #endregion

    void DestroyScarecrowLate()
    {
        BlockCreator.RemoveBlockNetwork(block, null, false);
    }

    public void DamageScarecrow()
    {
        if (invurnerable || Destroyed)
            return;

        Message_NetworkBehaviour_ID msg = new Message_NetworkBehaviour_ID(Messages.Scarecrow_Damage, network.NetworkIDManager, ObjectIndex);

        if (Raft_Network.IsHost)
        {
            network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            RemovePart();
        }
        else
            network.SendP2P(network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    public void DestroyPartInstantly()
    {
        if (invurnerable)
            return;

        if (Health > 0)
        {
            if (block == null)
                block = GetComponent<Block>();

            // Once a part is lost, removing the block returns no item.
            block.itemToReturnOnDestroy = null;

            // Unlike RemovePart, this plays no sound, leaves no debris and schedules no block
            // removal.
            Rigidbody rigidbody = parts[0];

            if (rigidbody != null)
            {
                parts.RemoveAt(0);
                Destroy(rigidbody.gameObject);
            }
        }
    }

    void RemovePart()
    {
        if (invurnerable)
            return;

        if (Health > 0)
        {
            block.itemToReturnOnDestroy = null;

            Rigidbody rigidbody = parts[0];

            if (rigidbody != null)
            {
                RuntimeManager.PlayOneShotAttached(eventRef_break, rigidbody.gameObject);

                // Re-parents the part to the block's parent so it stays behind when the block is
                // removed.
                rigidbody.transform.SetParentSafe(transform.parent);

                rigidbody.isKinematic = false;
                rigidbody.GetComponent<OnCollisionPlaySound>().active = true;
                rigidbody.GetComponent<WaterFloatDravelin_Rigidbody>().enabled = true;

                parts.RemoveAt(0);
                Destroy(rigidbody.gameObject, 10f);

                OccupyingComponent occupyingComponent = GetComponent<OccupyingComponent>();

                if (occupyingComponent != null)
                    occupyingComponent.FindRenderers();
            }
        }

        // Only the host schedules removal of the emptied block.
        if (Raft_Network.IsHost && Destroyed)
            Invoke("DestroyScarecrowLate", 3f);
    }

    #region Save & Load
    public override RGD Serialize_Save()
    {
        // Destroyed scarecrows are not saved.
        return Destroyed ? null : new RGD_Scarecrow(RGDType.Block_Scarecrow, GetComponent<Block>(), this);
    }
    #endregion
    #region Messages
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Scarecrow_Damage:
                RemovePart();
                return true;
            default:
                return false;
        }
    }
    #endregion
}
