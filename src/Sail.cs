/*
 * A sail block that players open, close and rotate, with the host deciding its rotation. A client
 * sends raw mouse deltas. The host applies them, broadcasts the resulting local yaw, and clients
 * ease toward that yaw each frame. Open and close follow the same pattern: the host applies and
 * broadcasts, while Deserialize applies the change on peers. Placed sails register in AllSails.
 * CalculateForceMultiplier turns the sail's world yaw into a thrust factor, and
 * GetNormalizedDirection gives its horizontal facing.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class Sail : MonoBehaviour_Network, SceneEventInterface, IRaycastable
{
    [SerializeField] Animator animator;
    [SerializeField] Transform rotationTransform;
    [SerializeField] GameObject paintCollider;
    [SerializeField] float force;

    public bool open;
    public float forceMultiplier;

    /// <summary>
    /// Both intervals are compared with the world yaw in degrees.
    /// </summary>
    [SerializeField] Interval_Float backwardAngle;
    [SerializeField] Interval_Float forwardAngle;

    public bool lookingBackward;
    public bool lookingForward;

    [SerializeField, EventRef] string eventRef_SetSail;

    [SerializeField] StudioEventEmitter eventEmitter_sailFlap;

    Raft raft;
    CanvasHelper canvas;
    Raft_Network network;
    Network_Player localPlayer;

    /// <summary>
    /// Multiplied by deltaTime to give the LerpAngle fraction on clients.
    /// </summary>
    [SerializeField] float remoteClientLerpSpeed = 2f;

    // SetRotation
    IEnumerator rotationCoroutine;
    /// <summary>
    /// The yaw broadcast by the host, which clients ease toward.
    /// </summary>
    float targetLocalEulerY;

    // Rotate
    bool isRotating;

    // Save & Load
    bool blockPlaced;

    /// <summary>
    /// Static registry: added to in OnBlockPlaced, removed from in OnDestroy, cleared on
    /// LoadingComplete.
    /// </summary>
    public static List<Sail> AllSails = new List<Sail>();

    public float LocalRotation { get { return rotationTransform.localEulerAngles.y; } }

    void Start()
    {
        raft = ComponentManager<Raft>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
        network = ComponentManager<Raft_Network>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;
    }

    void Update()
    {
        // Clients only. The yaw snaps to the target when within 1 degree and otherwise eases
        // toward it. For example, from 80 toward 100 with deltaTime 0.02 and speed 2, t is 0.04
        // and the yaw becomes 80.8.
        if (!Raft_Network.IsHost)
        {
            Vector3 localEulers = rotationTransform.localEulerAngles;

            if (Mathf.Abs(localEulers.y - targetLocalEulerY) < 1f)
                localEulers.y = targetLocalEulerY;
            else
                localEulers.y = Mathf.LerpAngle(localEulers.y, targetLocalEulerY, Time.deltaTime * remoteClientLerpSpeed);

            rotationTransform.localEulerAngles = localEulers;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (AllSails != null && AllSails.Contains(this))
            AllSails.Remove(this);
    }

    void OnBlockPlaced()
    {
        if (!AllSails.Contains(this))
            AllSails.Add(this);

        blockPlaced = true;
    }

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.LoadingComplete: AllSails.Clear(); break;
        }
    }

    public void OnIsRayed()
    {
        if (!blockPlaced)
            return;

        // Returns quietly until these references exist.
        if (canvas == null || canvas.displayTextManager == null || localPlayer == null)
            return;

        // No interaction while carrying someone, being carried or sleeping.
        if (localPlayer.RessurectComponent.IsCarrying || localPlayer.RessurectComponent.BeingCarried)
            return;

        if (localPlayer.BedComponent.Sleeping)
            return;

        if (Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance) && CanvasHelper.ActiveMenu == MenuType.None)
        {
            if (!open)
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Open"), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
            else
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/RotateSmooth2"), MyInput.Keybinds["Rotate"].MainKey, 0, 0, true);

            if (MyInput.GetButtonDown("Interact"))
            {
                // The message type follows the current state: an open sail sends Sail_Close.
                Message_NetworkBehaviour msg = new Message_NetworkBehaviour(open ? Messages.Sail_Close : Messages.Sail_Open, this);

                if (Raft_Network.IsHost)
                {
                    if (open)
                        Close();
                    else
                        Open();

                    network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                    network.SendP2P(network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }

            // While Rotate is held, mouse look is off so mouse X turns the sail instead of the
            // camera.
            if (MyInput.GetButtonDown("Rotate"))
            {
                localPlayer.PlayerScript.SetMouseLookScripts(false);
                isRotating = true;
            }

            if (MyInput.GetButtonUp("Rotate"))
            {
                localPlayer.PlayerScript.SetMouseLookScripts(true);
                isRotating = false;
            }

            bool rotateButton = MyInput.GetButton("Rotate");

            if (rotateButton)
            {
                // The host applies mouse X directly as degrees; for example, 0.5 turns the sail
                // 0.5°. A client sends the delta every frame it is held.
                float mouseX = Input.GetAxis("Mouse X");

                if (Raft_Network.IsHost)
                    Rotate(mouseX);
                else
                {
                    Message_Sail_Rotate msg = new Message_Sail_Rotate(Messages.Sail_Rotate, this, mouseX);

                    network.SendP2P(network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }

            // The paint collider is disabled while rotating.
            paintCollider.SetActiveSafe(!rotateButton);
        }
        else
        {
            // Leaving range or opening a menu mid-rotation restores mouse look.
            if (isRotating)
            {
                isRotating = false;
                localPlayer.PlayerScript.SetMouseLookScripts(true);
            }

            canvas.displayTextManager.HideDisplayTexts();
        }
    }

    public void OnRayEnter()
    {
        
    }

    public void OnRayExit()
    {
        if (localPlayer != null)
            localPlayer.PlayerScript.SetMouseLookScripts(true);

        if (canvas != null)
            canvas.displayTextManager.HideDisplayTexts();
    }

    public Vector3 GetNormalizedDirection()
    {
        // Maps yaw θ to (sin θ, 0, cos θ), so 0° faces +Z and 90° faces +X.
        float sailRad = rotationTransform.eulerAngles.y * Mathf.Deg2Rad;
        Vector3 dir = new Vector3(Mathf.Sin(sailRad), 0f, Mathf.Cos(sailRad));

        return dir.normalized;
    }

    public void SetRotation(float localEulerY)
    {
        Vector3 localEulers = rotationTransform.localEulerAngles;

        localEulers.y = localEulerY;
        rotationTransform.localEulerAngles = localEulers;

        // Clients also move the target, so Update does not ease back to the old yaw.
        if (!Raft_Network.IsHost)
            targetLocalEulerY = localEulerY;
    }

    public void Open()
    {
        open = true;
        animator.SetBool("SailDown", open);
        eventEmitter_sailFlap.Play();
        RuntimeManager.PlayOneShot(eventRef_SetSail, transform.position);
    }

    void Close()
    {
        open = false;
        animator.SetBool("SailDown", open);
        eventEmitter_sailFlap.Stop();
        RuntimeManager.PlayOneShot(eventRef_SetSail, transform.position);
    }

    void CalculateForceMultiplier()
    {
        if (rotationTransform == null)
        {
            forceMultiplier = 0f;
            return;
        }

        float sailDeg = rotationTransform.eulerAngles.y;

        // Backward means strictly inside backwardAngle, and forward means outside forwardAngle.
        // Forward is tested first, so it wins if both hold. With forwardAngle 45..315, a yaw of 20
        // gives 0.2.
        lookingBackward = sailDeg < backwardAngle.maxValue && sailDeg > backwardAngle.minValue;
        lookingForward = sailDeg > forwardAngle.maxValue || sailDeg < forwardAngle.minValue;

        if (lookingForward)
            forceMultiplier = 0.2f;
        else if (lookingBackward)
            forceMultiplier = 0.75f;
        else
            forceMultiplier = 1f;
    }

    void Rotate(float degree)
    {
        rotationTransform.Rotate(rotationTransform.up, degree);

        if (Raft_Network.IsHost)
        {
            // Broadcasts the resulting absolute local yaw, not the delta.
            Message_Sail_Rotate msg = new Message_Sail_Rotate(Messages.Sail_Rotate, this, rotationTransform.localEulerAngles.y);

            network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    #region Save & Load
    public override RGD Serialize_Save()
    {
        return new RGD_Sail(RGDType.Block_Sail, this);
    }

    public override void Serialize_Create()
    {
        AddMessage(new Message_Sail_Create(Messages.Sail_Create, this, this));
    }
    #endregion
    #region Messages
    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        // Re-fetched in case a message arrives before Start has run.
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }

        switch (msg.Type)
        {
            case Messages.Sail_Create:
                (msg as Message_Sail_Create).rgdSail.RestoreSail(this);
                return false;
            case Messages.Sail_Open:
                Open();
                return true;
            case Messages.Sail_Close:
                Close();
                return true;
            case Messages.Sail_Rotate:
                Message_Sail_Rotate msg_Rotate = msg as Message_Sail_Rotate;

                // One message type, two meanings: the host treats the value as a delta to apply,
                // while clients treat it as an absolute target yaw.
                if (Raft_Network.IsHost)
                    Rotate(msg_Rotate.rotationDegree);
                else
                    targetLocalEulerY = msg_Rotate.rotationDegree;

                return false;
            default:
                return false;
        }
    }
    #endregion
}

[System.Serializable]
public class Message_Sail_Create : Message_NetworkBehaviour
{
    public RGD_Sail rgdSail;

    public Message_Sail_Create(Messages type, MonoBehaviour_Network behaviour, Sail sail) : base(type, behaviour)
    {
        rgdSail = new RGD_Sail(RGDType.None, sail);
    }
}

[System.Serializable]
public class Message_Sail_Rotate : Message_NetworkBehaviour
{
    public float rotationDegree;

    public Message_Sail_Rotate(Messages type, MonoBehaviour_Network behaviour, float rotationDegree) : base(type, behaviour)
    {
        this.rotationDegree = rotationDegree;
    }
}
