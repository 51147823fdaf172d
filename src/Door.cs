/*
 * Runs a networked door that players toggle with Interact. The host applies Open or Close locally
 * and broadcasts the matching message to the others. A client only sends the requested state to
 * the host, and its own door changes when a Door_Open or Door_Close message reaches Deserialize.
 * The placed flag, set by OnBlockPlaced, gates every state change and sound. The open flag is
 * saved through Serialize_Save, and Serialize_Create queues an open message only when the door is
 * open, since closed is the default.
 */
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(RaycastInteractable))]
public class Door : MonoBehaviour_Network, IRaycastable
{
    public bool open = false;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Collider doorCollider;

    [SerializeField][FMODUnity.EventRef]
    private string eventRef_Open;
    [FMODUnity.EventRef][SerializeField]
    private string eventRef_Close;
    [SerializeField][FMODUnity.EventRef]
    private string eventRef_CloseSqueal;

    private Raft_Network network;
    private CanvasHelper canvas;
    private bool placed = false;
    private void Start()
    {
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }

        network = ComponentManager<Raft_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
    }
    public void OnBlockPlaced()
    {
        placed = true;
    }

    /// <summary>
    /// The collider is disabled while the door is open so players can pass, and Close re-enables
    /// it. Opening plays its sound at once, whereas closing plays a squeal and leaves the final
    /// close sound to Animation_DoorClosed.
    /// </summary>
    public void Open()
    {
        if (!placed)
            return;

        open = true;

        if (doorCollider != null)
        {
            doorCollider.enabled = false;
        }

        animator.SetBool("Open", open);

        FMODUnity.RuntimeManager.PlayOneShotAttached(eventRef_Open, gameObject);
    }

    private void Close()
    {
        if (!placed)
            return;

        open = false;

        if (doorCollider != null)
        {
            doorCollider.enabled = true;
        }

        animator.SetBool("Open", open);

        FMODUnity.RuntimeManager.PlayOneShotAttached(eventRef_CloseSqueal, gameObject);
    }

    /// <summary>
    /// Plays the close sound on its own, separate from Close, and only once the door is placed.
    /// </summary>
    public void Animation_DoorClosed()
    {
        if (!placed)
            return;
        FMODUnity.RuntimeManager.PlayOneShotAttached(eventRef_Close, gameObject);
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Door(RGDType.Block_Door, GetComponent<Block>(), open);
    }

    public override void Serialize_Create()
    {
        if (open)
        {
            AddMessage(new Message_NetworkBehaviour(Messages.Door_Open, this));
        }
    }

    /// <summary>
    /// Returns true only for the two door messages; anything else reports false.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Door_Open:
            {
                Open();
                return true;
            }
            case Messages.Door_Close:
            {
                Close();
                return true;
            }
            default:
                return false;
        }
    }

    public void OnIsRayed()
    {
        if (canvas == null)
            return;

        if (Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            canvas.displayTextManager.ShowText(open ? Helper.GetTerm("Game/Close") : Helper.GetTerm("Game/Open"), MyInput.Keybinds["Interact"].MainKey);

            if (MyInput.GetButtonDown("Interact"))
            {
                // The host applies the change before broadcasting, so its own state is set when
                // other players receive the message.
                if (Raft_Network.IsHost)
                {
                    if (open)
                    {
                        Close();
                        network.RPC(new Message_NetworkBehaviour(Messages.Door_Close, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                    else
                    {
                        Open();
                        network.RPC(new Message_NetworkBehaviour(Messages.Door_Open, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
                else
                {
                    // The client asks for the opposite of its current flag and leaves its own door
                    // unchanged until a message comes back.
                    network.SendP2P(network.HostID, new Message_NetworkBehaviour(open ? Messages.Door_Close : Messages.Door_Open, this), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
    }
    public void OnRayEnter() { }
    public void OnRayExit()
    {
        if (canvas == null)
            return;

        canvas.displayTextManager.HideDisplayTexts();
    }

}
