/*
 * Runs a control panel with three networked buttons: one reverses every motor, one toggles every
 * motor and one toggles the remote anchors. Anchor state lives in the static AnchorsAreDown shared
 * by all panels. Each panel remembers the value it last applied in ownAnchorsAreDown, and its
 * Update replays sound and animation when the shared value differs, so a change made through one
 * panel reaches the others on the next frame. Anchor toggles go through the host, which flips and
 * broadcasts; clients send a request instead. The static list and flag are reset on the
 * Map_Gameplay scene event.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class EngineControls : MonoBehaviour_ID_Network, SceneEventInterface
{
    public static List<EngineControls> AllEngineControls = new List<EngineControls>();
    public static bool AnchorsAreDown = false;

    private bool ownAnchorsAreDown = false;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private InteractableButton_Networked button_reversal;
    [SerializeField]
    private InteractableButton_Networked button_invertPower;
    [SerializeField]
    private InteractableButton_Networked button_anchorRemote;
    [SerializeField]
    [FMODUnity.EventRef]
    private string soundAnchorsDown;
    [SerializeField]
    [FMODUnity.EventRef]
    private string soundAnchorsUp;

    private InteractableButton_Network_Forwarder buttonForwarder;
    private Raft raft;
    private Raft_Network network;
    private bool hasBeenPlaced;

    public void Start()
    {
        raft = ComponentManager<Raft>.Value;
        network = ComponentManager<Raft_Network>.Value;        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (hasBeenPlaced)
        {
            NetworkIDManager.RemoveNetworkID(this, typeof(EngineControls));
            AllEngineControls.Remove(this);
        }
    }

    public void Update()
    {
        if (!hasBeenPlaced)
        {
            return;
        }

        // This picks up changes made by another panel or by a received message and applies them to
        // this panel's animator and sound.
        if (AnchorsAreDown != ownAnchorsAreDown)
        {
            SetAnchorState(AnchorsAreDown);
        }
    }

    public void OnBlockPlaced()
    {
        hasBeenPlaced = true;
        AllEngineControls.Add(this);
        button_reversal.OnButtonPressed += ReverseDirection;
        button_invertPower.OnButtonPressed += InvertPower;
        button_anchorRemote.OnButtonPressed += ToggleRemoteAnchorsNetworked;
        buttonForwarder = new InteractableButton_Network_Forwarder(button_reversal, button_invertPower, button_anchorRemote);
        NetworkIDManager.AddNetworkID(this, typeof(EngineControls));

        // The initial state is read from the raft only when this is the sole panel (count at most
        // 1 after adding itself), so placing a second panel does not overwrite the shared state.
        // The first remote anchor stands in for all of them.
        SetStateAnchorDownStateToAnchors();
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.Map_Gameplay)
        {
            AllEngineControls?.Clear();
            AnchorsAreDown = false;
        }
    }

    private void SetStateAnchorDownStateToAnchors()
    {
        if (raft == null)
        {
            raft = ComponentManager<Raft>.Value;
        }

        if (AllEngineControls.Count <= 1 && raft.remoteAnchors.Count > 0)
        {
            if (raft.remoteAnchors[0].DroppingAnchor || raft.remoteAnchors[0].AtBottom)
            {
                SetAnchorState(true);
            }
            else
            {
                SetAnchorState(false);
            }
        }
    }

    private void ReverseDirection()
    {
        List<MotorWheel> motors = RaftVelocityManager.Motors;
        if (motors != null)
        {
            foreach (MotorWheel motor in motors)
            {
                motor.OnButtonPressed_ChangeDirection();
            }
        }

    }

    private void InvertPower()
    {
        List<MotorWheel> motors = RaftVelocityManager.Motors;

        if (motors != null)
        {
            foreach (MotorWheel motor in motors)
            {
                motor.OnButtonPressed_ToggleEngine();
            }
        }

    }

    private void ToggleRemoteAnchorsNetworked()
    {
        // The message carries the new state, computed before the host flips: currently up (false)
        // sends 1 for down, currently down sends 0 for up.
        var anchorMessage = new Message_NetworkBehaviour_ID_Int(Messages.RemoteAnchorsDown, network.NetworkIDManager, ObjectIndex, AnchorsAreDown ? 0 : 1);
        if (Raft_Network.IsHost)
        {
            SetAnchorState(!AnchorsAreDown);
            network.RPC(anchorMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            network.SendP2P(network.HostID, anchorMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

        }
    }

    private void SetAnchorState(bool state)
    {
        AnchorsAreDown = state;
        ownAnchorsAreDown = AnchorsAreDown;

        // Sound plays only after placement, but the animator is always set.
        if (hasBeenPlaced)
        {
            if (AnchorsAreDown)
            {
                FMODUnity.RuntimeManager.PlayOneShot(soundAnchorsDown, transform.position);
            }
            else
            {
                FMODUnity.RuntimeManager.PlayOneShot(soundAnchorsUp, transform.position);
            }
        }

        animator.SetBool("AnchorDown", AnchorsAreDown);
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Block(RGDType.Block_EngineControls, GetComponent<Block>());
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.InteractableButtonPress:
            {
                Message_InteractableButtonPress interactablePress = msg as Message_InteractableButtonPress;
                buttonForwarder.HandleMessage(interactablePress);
                return true;
            }
            // The host treats a client's message as a toggle request, ignores its value, and flips
            // and broadcasts from its own state; clients apply the value the host sent.
            case Messages.RemoteAnchorsDown:
                if (Raft_Network.IsHost)
                {
                    ToggleRemoteAnchorsNetworked();
                }
                else
                {
                    Message_NetworkBehaviour_ID_Int anchorMessage = msg as Message_NetworkBehaviour_ID_Int;
                    if (anchorMessage.IntegerValue == 0)
                    {
                        AnchorsAreDown = false;
                    }
                    else
                    {
                        AnchorsAreDown = true;
                    }

                    SetAnchorState(AnchorsAreDown);
                }
                return true;
        }

        return base.Deserialize(msg, remoteID);
    }
}
