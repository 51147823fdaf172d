/*
 * Lets players sit in one of several seats on a block and leave again, with the host deciding
 * which seat each player gets. Looking at the block and pressing Interact sends a take request.
 * The host seats the player itself through TryTakingSeat and broadcasts the message carrying the
 * chosen seatIndex, while a client sends the request to the host. HandleDeserialize applies
 * arriving messages; the host chooses a seat when seatIndex is negative, and clients use the index
 * the host chose. Leaving follows the same host-first path from Update, and each seat's carry
 * events keep a local flag showing whether the local player is sitting.
 */
using Steamworks;
using System;
using UnityEngine;

/// <summary>
/// In-game interactable that creates a seat for others to sit in.
/// This script should only be used on the prefab for the 'Seat' block.
/// I would recommend not messing around in this script as that *could* 
/// lead to some bugs in the multiplayer seating mechanics.
/// </summary>
public class PlayerSeat : MonoBehaviour, IRaycastable {

    /// <summary>
    /// Filled lazily by the Network property on first use.
    /// </summary>
    private Raft_Network _network;

    /// <summary>
    /// Its ObjectIndex addresses the take and leave messages this seat sends.
    /// </summary>
    [SerializeField]
    private MonoBehaviour_ID_Network receiver;

    private enum PriorityType {
        InOrder,
        ByDistance
    }

    [SerializeField]
    private PriorityType takeSeatType;

    [SerializeField]
    private AttachPlayer[] attachPlayerScripts;
    /// <summary>
    /// Static, so all seats share one canvas and one local player reference once the first Start
    /// has filled them.
    /// </summary>
    private static CanvasHelper canvas;
    private static Network_Player localPlayer;
    /// <summary>
    /// Set to false when the local player sits and back to true at the end of the next Update. This
    /// stops the Interact press that took a seat from also leaving it.
    /// </summary>
    private bool canLeave = false;
    private bool localPlayerIsSitting = false;

    private Raft_Network Network {
        get {
            if (_network == null) {
                _network = ComponentManager<Raft_Network>.Value;
            }
            return _network;
        }
    }

    public AttachPlayer[] Seats {
        get {
            return this.attachPlayerScripts;
        }
    }

    private void Awake() {
        foreach (AttachPlayer attachPlayer in attachPlayerScripts) {
            attachPlayer.OnStartCarryPlayer += delegate (Network_Player player) {
                if (player.IsLocalPlayer) {
                    localPlayerIsSitting = true;
                }
            };
            attachPlayer.OnStopCarryPlayer += delegate (Network_Player player) {
                if (player.IsLocalPlayer) {
                    localPlayerIsSitting = false;
                }
            };
        }
    }

    // Start is called before the first frame update
    private void Start() {
        if (canvas == null) {
            canvas = ComponentManager<CanvasHelper>.Value;
        }
        if (localPlayer == null) {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
    }

    // Update is called once per frame
    private void Update() {
        if (canLeave && localPlayerIsSitting) {
            // A host leaves at once and broadcasts only if the player was actually seated; a
            // client just asks the host.
            if (MyInput.GetButtonDown("Interact")) {
                Message_NetworkBehaviour_ID_SteamID msg = new Message_NetworkBehaviour_ID_SteamID(Messages.PlayerSeat_Leave, Network.NetworkIDManager, this.receiver.ObjectIndex, localPlayer.steamID);

                if (Raft_Network.IsHost) {
                    if (LeaveSeat(localPlayer)) {
                        Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                } else {
                    Network.SendP2P(Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        canLeave = true;
    }

    void IRaycastable.OnIsRayed() {

        // Despite its name, hasFreeSeat becomes false as soon as any seat is empty, and the prompt
        // below needs it to be false. So the prompt shows only while at least one seat is free.
        bool hasFreeSeat = true;
        foreach (AttachPlayer attachPlayer in attachPlayerScripts) {
            if (attachPlayer.HasPlayerAttached == false) {
                hasFreeSeat = false;
                break;
            }
        }

        if (localPlayer != null && PlayerItemManager.IsBusy == false && CanvasHelper.ActiveMenu == MenuType.None && localPlayer.PlayerScript.IsDead == false && localPlayer.BedComponent.Sleeping == false && localPlayerIsSitting == false && hasFreeSeat == false) {
            canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Use"), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
            if (MyInput.GetButtonDown("Interact")) {
                
                canvas.displayTextManager.HideDisplayTexts();
                // seatIndex keeps its default of -1, which leaves the choice of seat to the host.
                Message_PlayerTakeSeat msg = new Message_PlayerTakeSeat(Messages.PlayerSeat_Take, Network.NetworkIDManager, this.receiver.ObjectIndex, localPlayer.steamID.m_SteamID);

                if (Raft_Network.IsHost) {
                    // TryTakingSeat writes the chosen seat into msg.seatIndex through ref, so the
                    // broadcast tells clients which seat was taken.
                    if (TryTakingSeat(localPlayer, ref msg.seatIndex)) {
                        Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                } else {
                    Network.SendP2P(Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }

    void IRaycastable.OnRayEnter() {

    }

    void IRaycastable.OnRayExit() {
        canvas.displayTextManager.HideDisplayTexts();
    }

    /// <summary>
    /// Finds the seat carrying this player; returns false if the player is null or not seated here.
    /// </summary>
    bool LeaveSeat(Network_Player player) {

        if (player == null) {
            return false;
        }

        foreach(AttachPlayer attachPlayer in this.attachPlayerScripts) {
            if (attachPlayer != null && attachPlayer.carriedPlayer == player) {
                return LeaveSeat(attachPlayer);
            }
        }
        return false;
    }

    bool LeaveSeat(AttachPlayer attachScript) {
        
        if (attachScript == null || attachScript.carriedPlayer == null) {
            return false;
        }

        attachScript.StopCarryingPlayer();
        
        return true;
    }

    bool TryTakingSeat(Network_Player player, ref int seatIndex) {

        AttachPlayer attachScript = null;

        // Only the host chooses a seat, and only when none is given. If every seat is full,
        // seatIndex stays negative and nothing happens.
        if (Raft_Network.IsHost && seatIndex < 0) {
            switch (this.takeSeatType) {
                case PriorityType.InOrder:
                    for (int i = 0; i < attachPlayerScripts.Length; i++) {
                        if (attachPlayerScripts[i].HasPlayerAttached == false) {
                            seatIndex = i;
                            break;
                        }
                    }
                    break;
                case PriorityType.ByDistance:
                    if (attachPlayerScripts.Length == 1) {
                        // Pretty straight-forward, we don't need to compare if there's only 1 seat
                        seatIndex = 0;
                    } else if (attachPlayerScripts.Length > 1) {
                        // Example: empty seats at distances 1.8 and 3.0, plus an occupied one at
                        // 1.0, give the index of the 1.8 seat.
                        float closestDistance = float.MaxValue;
                        for (int i = 0; i < attachPlayerScripts.Length; i++) {
                            AttachPlayer script = attachPlayerScripts[i];
                            if (script != null && script.HasPlayerAttached == false) {
                                float distance = Vector3.Distance(script.transform.position, player.transform.position);
                                if (distance < closestDistance) {
                                    closestDistance = distance;
                                    seatIndex = i;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        if (seatIndex >= 0 && seatIndex < attachPlayerScripts.Length) {
            AttachPlayer selectedAttach = attachPlayerScripts[seatIndex];
            // The host refuses an occupied seat, including an index sent by a client. Clients take
            // the host's choice as it is.
            if (Raft_Network.IsHost && selectedAttach.HasPlayerAttached) {
                // Check to see if this seat was taken, essentially
                attachScript = null;
            } else {
                attachScript = selectedAttach;
            }
        }

        if (attachScript != null) {
            attachScript.StartCarryingPlayer(player);

            // Clears outside velocity and restores the pivot so the player settles into the seat
            // cleanly.
            player.PersonController.externalVelocity = Vector3.zero;
            player.PersonController.ResetPlayerPivotToOriginal();

            if (player.IsLocalPlayer) {
                player.Animator.SetAnimation(PlayerAnimation.Index_0_Idle);
                canLeave = false;
            }
            return true;
        }
        return false;
    }

    public bool HandleDeserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
        switch (msg.Type) {
            case Messages.PlayerSeat_Take:
                Message_PlayerTakeSeat msg_TakeSeat = (Message_PlayerTakeSeat)msg;
                Network_Player player = this.Network.GetPlayerFromID(msg_TakeSeat.SteamID);
                if (player == null) {
                    return false;
                }
                if (Raft_Network.IsHost && player != this.Network.GetPlayerFromID(remoteID)) {
                    return false;
                }
                // When a client's request reaches the host it carries -1, so TryTakingSeat chooses
                // a seat and writes it into the same message.
                return TryTakingSeat(player, ref msg_TakeSeat.seatIndex);
            case Messages.PlayerSeat_Leave:
                Message_NetworkBehaviour_ID_SteamID msg_Leave = (Message_NetworkBehaviour_ID_SteamID)msg;
                Network_Player player_Leave = this.Network.GetPlayerFromID(msg_Leave.SteamID);
                if (Raft_Network.IsHost && player_Leave != this.Network.GetPlayerFromID(remoteID)) {
                    return false;
                }
                // Returns true even when the player was not seated here.
                LeaveSeat(player_Leave);
                return true;
        }
        return false;
    }
}

[Serializable]
public class Message_PlayerTakeSeat : Message_NetworkBehaviour_ID_SteamID {

    /// <summary>
    /// -1 means no seat has been chosen yet.
    /// </summary>
    public int seatIndex = -1;

    public Message_PlayerTakeSeat(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, ulong steamID, int seatIndex = -1) : base(type, behaviour, networkID_ObjectIndex, steamID) {
        this.seatIndex = seatIndex;
    }
}
