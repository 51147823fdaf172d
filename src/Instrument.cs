using System.Collections.Generic;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class Instrument : MonoBehaviour_ID_Network
{
    [SerializeField]
    private FOVStyle fovStyle;

    [SerializeField]
    private PlayerSeat playerSeat;

    /// <summary>
    /// List of keys used to play notes.
    /// </summary>
    [SerializeField]
    protected List<InstrumentKey> keys;

    private Network_Player localPlayer;
    private Network_Player currentUser;
    private Raft_Network network;
    private Instrument_Animator animationLogic;

    private AttachPlayer seat;

    public virtual bool CanBeInteractedWith
    {
        get
        {
            if (localPlayer == null && network != null) localPlayer = network.GetLocalPlayer();
            return currentUser != null && currentUser == localPlayer;
        }
    }

    /// <summary>
    /// Function to find all attached emitters, needed to play instrument notes
    /// </summary>
    public void FindEmittersAssignKeys()
    {
        var emitters = GetComponentsInChildren<StudioEventEmitter>();

        var index = 0;
        keys.Clear();
        foreach (var emitter in emitters)
        {
            keys.Add(new InstrumentKey(index, "Hotbar" + index.ToString(), emitter, this));
            index++;
        }
    }

    /// <summary>
    /// Network behaviour overrides
    /// </summary>
    public void Awake()
    {
        seat = playerSeat.Seats[0];
        seat.OnStartCarryPlayer += SetCurrentUser;
        seat.OnStopCarryPlayer += OnSeatStopCarryPlayer;

        animationLogic = new Instrument_Animator(0.8f);
    }

    public void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
    }

    private void Update()
    {
        if (CanBeInteractedWith)
        {
            HandleInput();
        }
    }

    protected override void OnDestroy()
    {
        seat.OnStartCarryPlayer -= SetCurrentUser;
        seat.OnStopCarryPlayer -= OnSeatStopCarryPlayer;
        NetworkIDManager.RemoveNetworkID(this);

        base.OnDestroy();
    }

    private void OnBlockPlaced()
    {
        ObjectIndex = GetComponentInParent<Block>().ObjectIndex;
        NetworkIDManager.AddNetworkID(this);
    }

    private void OnSeatStopCarryPlayer(Network_Player player)
    {
        SetCurrentUser(null);
    }

    private void SetCurrentUser(Network_Player player)
    {
        var previousPlayer = currentUser;
        currentUser = player;

        if (currentUser == null)
        {
            if (previousPlayer != null)
            {
                // if player isn't null, and current user is, the player just stopped using the instrument
                if (previousPlayer.IsLocalPlayer)
                {
                    previousPlayer.currentModel.thirdPersonSettings.OnThirdpersonStateChange -= ThirdPersonStateChange;
                    UpdateMouseLookScripts(previousPlayer, true);
                    UpdateFOVStyle(previousPlayer, FOVStyle.CurrentSetting);
                }
                animationLogic.SetIsUsedAnimation(previousPlayer, false);
            }
        }
        else
        {
            // current user isn't null, player now occupies the instrument
            animationLogic.SetIsUsedAnimation(currentUser, true);

            if (currentUser.IsLocalPlayer)
            {
                currentUser.currentModel.thirdPersonSettings.OnThirdpersonStateChange += ThirdPersonStateChange;
                UpdateMouseLookScripts(currentUser, false);
                UpdateFOVStyle(currentUser, fovStyle);
            }
        }

    }

    /// <summary>
    /// Function to handle input
    /// uses key index to update text as well as swap sprite to show keypress
    /// </summary>
    private void HandleInput()
    {
        foreach (var key in keys)
        {
            key.HandleKeyPress();
        }
    }

    // event for thirdperson state change.
    private void ThirdPersonStateChange(bool newThirdPersonState)
    {
        if (localPlayer == null)
        {
            localPlayer = network.GetLocalPlayer();
        }
        UpdateMouseLookScripts(localPlayer, newThirdPersonState);
        UpdateFOVStyle(localPlayer, newThirdPersonState ? FOVStyle.CurrentSetting : fovStyle);
    }

    // function to update mouse look scripts, based on player and state
    private void UpdateMouseLookScripts(Network_Player player, bool canLook)
    {
        // don't bother if the player is null or isn't the local player
        if (player == null || !player.IsLocalPlayer) return;

        // update scripts
        player.PlayerScript.SetMouseLookScripts(canLook);
    }

    private void UpdateFOVStyle(Network_Player player, FOVStyle style)
    {
        // don't bother if the player is null or isn't the local player
        if (player == null || !player.IsLocalPlayer) return;

        // update style
        player.currentModel.SetFOVStyle(style);
    }

    /// <summary>
    /// Serialization code, handles message redirects for instrument and seat functionality.
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="remoteID"></param>
    /// <returns></returns>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Instrument_KeyModified:
                return DeserializeInstrumentMessage(msg);
            case Messages.PlayerSeat_Take:
                return playerSeat.HandleDeserialize(msg, remoteID);
            case Messages.PlayerSeat_Leave:
                return playerSeat.HandleDeserialize(msg, remoteID);
            default:
                return base.Deserialize(msg, remoteID);
        }
    }

    /// <summary>
    /// Deserialization of instrument message, used for handling pressed keys through network.
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    public bool DeserializeInstrumentMessage(Message_NetworkBehaviour message)
    {
        if (message.Type == Messages.Instrument_KeyModified)
        {
            if (message is Message_InstrumentKeyModified msg)
            {
                // assure index is valid. 
                InstrumentKey key = null;
                if (msg.keyIndex >= 0 && msg.keyIndex < keys.Count)
                {
                    key = keys[msg.keyIndex];
                }

                // assure key was found before updating it.
                if (key != null)
                {
                    if (msg.pressed)
                    {
                        key.OnPressed(msg);
                    }
                    else
                    {
                        key.OnReleased(false);
                    }
                    return true;
                }
                else
                {
                    Helper.LogBuild("instrument key at index" + msg.keyIndex.ToString() + " is invalid, out of range or not found! on" + transform.name);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Backend class to keep track of a interactable key of an instrument.
    /// Holds data such as the event emitter used to play sounds
    /// Also handles Key input robustly by checking interact hotkeys.
    /// 
    /// The InstrumentKey class also handles player animation, as it caused the player to belt out a song. 
    /// </summary>
    [System.Serializable]
    protected class InstrumentKey
    {
        /// <summary>
        /// Key used to interact
        /// </summary>
        public string interactHotkey;

        /// <summary>
        /// Sound emitter. 
        /// </summary>
        public StudioEventEmitter soundEmitter;

        public bool isKeyDown;
        [SerializeField]
        [Space(5f)]
        public Instrument owner;

        /// <summary>
        /// The index of this instrument key.
        /// </summary>
        [SerializeField]
        private int keyIndex = -1;

        public InstrumentKey(int keyIndex, string interactHotkey, StudioEventEmitter emitter, Instrument owner)
        {
            // set index
            this.keyIndex = keyIndex;

            // set hotkey
            this.interactHotkey = interactHotkey;

            // set emitter
            soundEmitter = emitter;

            this.owner = owner;
        }

        /// <summary>
        /// Class to handle key press. If key is pressed for the first time, invoke onPressdown. 
        /// </summary>
        public void HandleKeyPress()
        {
            // check for on key down
            if (IsPressedDown())
            {
                // if isn't pressed down on previous frame
                if (!isKeyDown)
                {
                    // call on pressed down
                    OnPressed(null);
                }
            }

            // if key is released again
            else
            {
                // if key was down on previous frame
                if (isKeyDown)
                {
                    // call when key is released from pressed state
                    OnReleased(true);
                }
            }
        }

        /// <summary>
        /// Function to check if the key is pressed down this frame.
        /// </summary>
        /// <returns></returns>
        public bool IsPressedDown()
        {
            if (MyInput.GetButton(interactHotkey))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Called when the key is pressed down. Starts playing sein
        /// Invoked by LocalPlayer & instrument (network forwarded)
        /// </summary>
        public void OnPressed(Message_InstrumentKeyModified msg_key)
        {
            isKeyDown = true;

            // pitch index, to be assigned using local keys or network keys.
            var pitchIndex = keyIndex + 1 + 7;

            // if the message is null, the key is pressed by the local player
            if (msg_key == null)
            {
                // change pitch according to a modifier key
                if (Input.GetKey(KeyCode.Space))
                    pitchIndex -= 7;
                else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    pitchIndex += 7;

                AchievementHandler.AddPlayerInstrumentNotesPlayed(1);
            }
            // message wasn't null, so the network forwarded a key press on this instrument. 
            else
            {
                // set pitchIndex to remote pitch index.
                pitchIndex = msg_key.pitchIndex;
            }

            // clamps pitch index to highest key.
            if (pitchIndex > 24)
            {
                pitchIndex = 24;
                Helper.LogBuild("clamping down index");
            }

            // set pitch & play sound
            soundEmitter.SetParameter("pitch", pitchIndex);
            soundEmitter.Stop();
            soundEmitter.Play();

            // update animation if owner is assigned.
            if (owner.currentUser != null)
            {
                owner.animationLogic.UpdatePlayingAnimationLogic(owner.currentUser);
            }

            // update message to send if key was pressed by local player. 
            // if message was forwarded to this keys owner, don't send message again. 
            if (msg_key == null)
            {
                // create a new message
                var message = CreateKeyModifiedMessage(true, pitchIndex);
                if (message != null)
                {
                    if (Raft_Network.IsHost)
                    {
                        owner.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                    else
                    {
                        owner.network.SendP2P(owner.network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the key is released after pressing it
        /// </summary>
        public void OnReleased(bool sendNetwork)
        {
            isKeyDown = false;

            // trigger 'quantized' que, to make the note fade. 
            soundEmitter.TriggerQue();

            // update animation if owner is assigned
            if (owner.currentUser != null)
            {
                owner.animationLogic.UpdatePlayingAnimationLogic(owner.currentUser);
            }

            // only send message to specified bool
            if (sendNetwork)
            {

                var message = CreateKeyModifiedMessage(false, 0);
                if (message != null)
                {
                    if (Raft_Network.IsHost)
                    {
                        owner.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                    else
                    {
                        owner.network.SendP2P(owner.network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
        }

        /// <summary>
        /// Helper function to create a message for modified keys. Can use pressed as true for pressesd down, and false for release.
        /// </summary>
        /// <param name="pressed"></param>
        /// <param name="pitchIndex"></param>
        /// <returns></returns>
        private Message_InstrumentKeyModified CreateKeyModifiedMessage(bool pressed, int pitchIndex)
        {
            return new Message_InstrumentKeyModified(Messages.Instrument_KeyModified, owner.network.NetworkIDManager, owner.ObjectIndex, keyIndex, pressed, pitchIndex);
        }
    }

}

/// <summary>
/// Message for instrument key modified. holds data about pressed state, and can also send info about pitch index.
/// Pitch index declares the key to play for remote users.
/// </summary>
[System.Serializable]
public class Message_InstrumentKeyModified : Message_NetworkBehaviour_ID
{
    public bool pressed;

    public int pitchIndex = -1;
    public int keyIndex = -1;

    public Message_InstrumentKeyModified(Messages type, MonoBehaviour_Network behaviour, uint objectIndex, int keyIndex, bool pressed, int pitchIndex) : base(type, behaviour, objectIndex)
    {
        this.keyIndex = keyIndex;
        this.pressed = pressed;
        this.pitchIndex = pitchIndex;
    }
}
