/*
 * Keeps a wardrobe open while at least one player is using it, tracking those players in a set fed
 * by Wardrobe_Open and Wardrobe_Close messages. The host ignores a message whose player differs
 * from the peer that sent it; clients accept such messages as they are. After each change,
 * UpdateOpen compares the set size with the animator's current Open flag. It plays the open sound
 * only when the wardrobe goes from closed to open and the close sound only when it goes from open
 * to closed. The network ID is added on placement and removed on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Placeable_Wardrobe : MonoBehaviour_ID_Network, IBlockPlaced
{

    [HideInInspector]
    public Raft_Network network;

    [SerializeField] private Animator animator;

    [EventRef] [SerializeField] private string eventRef_Open;
    [EventRef] [SerializeField] private string eventRef_Close;

    /// <summary>
    /// A set, so repeated opens by one player count once. Example: two players open it, giving a
    /// count of 2; after one closes, the count is 1 and it stays open.
    /// </summary>
    private HashSet<Network_Player> playersUsingIt = new HashSet<Network_Player>();

    private void Start() {
        network = ComponentManager<Raft_Network>.Value;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        NetworkIDManager.RemoveNetworkID(this, typeof(Placeable_Wardrobe));
    }

    void IBlockPlaced.OnBlockPlacedInterface() {
        NetworkIDManager.AddNetworkID(this, typeof(Placeable_Wardrobe));
    }

    private void UpdateOpen() {
        bool open = playersUsingIt.Count > 0;
        // The previous state is read back from the animator instead of being kept in a field.
        bool wasOpen = animator.GetBool("Open");

        animator.SetBool("Open", open);

        if (wasOpen == false && open) {
            RuntimeManager.PlayOneShotSafe(eventRef_Open, this.transform.position);
        } else if (wasOpen && open == false) {
            RuntimeManager.PlayOneShotSafe(eventRef_Close, this.transform.position);
        }
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID) {
        switch (msg.Type) {
            case Messages.Wardrobe_Open:
                Message_NetworkBehaviour_ID_SteamID msg_Open = (Message_NetworkBehaviour_ID_SteamID)msg;
                Network_Player player_Open = network.GetPlayerFromID(msg_Open.SteamID);
                if (Raft_Network.IsHost && player_Open != network.GetPlayerFromID(remoteID)) {
                    return false;
                }

                playersUsingIt.Add(player_Open);
                UpdateOpen();
                return true;
            case Messages.Wardrobe_Close:
                Message_NetworkBehaviour_ID_SteamID msg_Close = (Message_NetworkBehaviour_ID_SteamID)msg;
                Network_Player player_Close = network.GetPlayerFromID(msg_Close.SteamID);
                if (Raft_Network.IsHost && player_Close != network.GetPlayerFromID(remoteID)) {
                    return false;
                }

                playersUsingIt.Remove(player_Close);
                UpdateOpen();
                return true;
        }
        return base.Deserialize(msg, remoteID);
    }
}
