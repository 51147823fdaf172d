/*
 * Runs a door challenge that opens only after a player holds the interaction button on it for
 * holdDuration seconds. Update adds time to HoldProgress while isHeld is true, and clears it on
 * release when resetHeldDurationOnRelease is set. The door's animators, sounds and the local load
 * ring follow the hold state. Hold state is shared over the network. The local player's input
 * calls StartHolding or StopHolding with networkSend true: the host sends the change to everyone
 * else, while a client sends it only to the host. Deserialize applies incoming changes with
 * networkSend false, so they are not sent again. CompleteChallenge locks the state and raises
 * OnCompletion, and RestoreRGDSave rebuilds everything from a save record.
 */
using Sirenix.Serialization;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Fight_Challenge_Selene : MonoBehaviour_ID_Network, IRaycastable
{
    /// <summary>
    /// Seconds of continuous holding needed to complete. Held compares HoldProgress against this
    /// value and divides by it to fill the ring.
    /// </summary>
    [SerializeField] private float holdDuration = 5f;
    /// <summary>
    /// When true, every frame spent not held sets HoldProgress back to 0. When false, progress
    /// carries over between separate holds.
    /// </summary>
    [SerializeField] private bool resetHeldDurationOnRelease = true;

    /// <summary>
    /// Seconds held so far. It is written to and read back from the save record, and
    /// CompleteChallenge pins it to holdDuration.
    /// </summary>
    private float holdProgress;
    public float HoldProgress
    {
        get => holdProgress;
        set => holdProgress = value;
    }
    /// <summary>
    /// Raised once at the end of each CompleteChallenge call with this instance.
    /// Reactor_Challenge_Selene subscribes to it to recheck all of its cranks.
    /// </summary>
    public Action<Fight_Challenge_Selene> OnCompletion;

    public LandmarkItem landmarkItem;

    /// <summary>
    /// Only the host clears this, on its first StartHolding. A restored save sets it to the inverse
    /// of firstInteractionCompleted.
    /// </summary>
    [HideInInspector] public bool isFirstInteraction = true;
    [SerializeField] private string interactionButton;
    [SerializeField] public string holdPrompt = "Game/RotateSmooth2";
    /// <summary>
    /// Seconds FirstInteractionSpawn waits after each spawner fires.
    /// </summary>
    [SerializeField] private float durationBetweenSpawn;

    [SerializeField] private Animator doorAnimator;
    /// <summary>
    /// Their "SpeedModifyer" float is 1 while held and 0 otherwise, so the animation moves only
    /// during a hold. On completion they jump to the end.
    /// </summary>
    [SerializeField] private Animator[] doorProgressAnimators;

    [SerializeField] private LandmarkEntityCollection spawner;
    [SerializeField] private GameObject lights;

    [SerializeField] private MeshRenderer[] shimmerRenderers;
    [HideInInspector] public bool isCompleted = false;

    // FMOD Events
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_handleSpin;
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_doorClose;
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_doorComplete;
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_doorOpen;

    [SerializeField] private AnimatorMessageForwarder animatorMessage;

    /// <summary>
    /// holdingPlayerID records who started the hold. Only a StopHolding call carrying that same ID
    /// clears the hold, and the ID is reset to Nil when nobody holds.
    /// </summary>
    private bool isHeld;
    private Steamworks.CSteamID holdingPlayerID;

    // References
    private Raft_Network network;
    private CanvasHelper canvasHelper;
    private MaterialPropertyBlock matPropBlock;

    [Serializable]
    public class Message_ToggleHeld : Message_NetworkBehaviour_ID_SteamID
    {
        public bool toggledValue;
        public Message_ToggleHeld(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, bool value, Steamworks.CSteamID ID) : base(type, behaviour, networkID_ObjectIndex, ID)
        {
            this.toggledValue = value;
        }
    }

    // Methods
    private void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        canvasHelper = ComponentManager<CanvasHelper>.Value;

        // Subscribes only when the door-open emitter exists, because OnAnimatorMessage triggers
        // that emitter without a null check.
        if (emitter_doorOpen != null && animatorMessage != null)
        {
            animatorMessage.OnAnimatorMessage += OnAnimatorMessage;
        }
    }

    /// <summary>
    /// Once isCompleted is set, progress never changes again, whatever the hold state.
    /// </summary>
    private void Update()
    {
        if (!isCompleted)
        {
            if (isHeld)
            {
                Held();
            }
            else if (resetHeldDurationOnRelease)
            {
                NotHeld();
            }
        }
    }

    /// <summary>
    /// Animation events named "nudge" or "complete" fire the next cue on the door-open sound.
    /// </summary>
    private void OnAnimatorMessage(string msg)
    {
        if (msg == "nudge" || msg == "complete")
        {
            emitter_doorOpen.TriggerQue();
        }
    }

    /// <summary>
    /// Called every frame while the player aims at the object. It shows the prompt, starts a hold
    /// on a press, and ends it on a release. The early return stops a press from also being treated
    /// as a release in the same frame.
    /// </summary>
    public void OnIsRayed()
    {
        if (!isHeld && !isCompleted)
        {
            canvasHelper.displayTextManager.ShowText(Helper.GetTerm(holdPrompt), MyInput.Keybinds["Interact"].MainKey);
        }

        if (!isHeld && !isCompleted && MyInput.GetButtonDown(interactionButton))
        {
            this.StartHolding(this.network.LocalSteamID, networkSend: true);
            this.canvasHelper.displayTextManager.HideDisplayTexts();
            return;
        }

        if (MyInput.GetButtonUp(interactionButton))
        {
            this.StopHolding(this.network.LocalSteamID, networkSend: true);
        }
    }

    public void OnRayEnter()
    {

    }

    /// <summary>
    /// Looking away ends a hold. StopHolding passes the local ID, so this releases only a hold the
    /// local player owns.
    /// </summary>
    public void OnRayExit()
    {
        if (isHeld)
        {
            this.StopHolding(this.network.LocalSteamID, networkSend: true);
        }
        canvasHelper.displayTextManager.HideDisplayTexts();
    }

    /// <summary>
    /// Called with networkSend true by local input, and with false from Deserialize so that a
    /// received change is not sent back out.
    /// </summary>
    public void StartHolding(Steamworks.CSteamID holdingPlayer, bool networkSend)
    {
        if (isCompleted)
        {
            return;
        }

        isHeld = true;
        HandleDoorProgressAnimators(1);
        if (doorAnimator != null)
        {
            // StateIndex 1 means holding, 0 means released and 2 means completed.
            doorAnimator.SetInteger("StateIndex", 1);
        }
        holdingPlayerID = holdingPlayer;
        // Only the host spawns enemies, and only on the first hold. Clearing the flag keeps later
        // holds from spawning them again.
        if (Raft_Network.IsHost && isFirstInteraction)
        {
            // Spawn all robots from beginning for first interaction
            if (spawner != null && spawner.spawners.Length > 0)
            {
                CoroutineManager.Singleton.AddCoroutine(FirstInteractionSpawn());
            }
            isFirstInteraction = false;
        }
        // Sound
        if (emitter_handleSpin != null)
        {
            // Stopping before playing restarts the sound from the beginning, even if it was still
            // playing.
            emitter_handleSpin.Stop();
            emitter_handleSpin.Play();
        }
        if (emitter_doorOpen != null)
        {
            emitter_doorOpen.Stop();
            emitter_doorOpen.Play();
        }

        if (networkSend)
        {
            // The message always carries the local SteamID, which on the receiving side becomes
            // the holder passed to StartHolding or StopHolding.
            var toggleHeld = new Message_ToggleHeld(Messages.Toggle_Held, network.NetworkIDManager, ObjectIndex, true, network.LocalSteamID);
            // The host sends directly to all other players. A client sends to the host only, and
            // the host applies it through Deserialize.
            if (Raft_Network.IsHost)
            {

                network.RPC(toggleHeld, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
            else
            {
                network.SendP2P(network.HostID, toggleHeld, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }

    }

    public void StopHolding(Steamworks.CSteamID ID, bool networkSend)
    {
        if (isCompleted)
        {
            return;
        }

        // A release from anyone other than the current holder leaves the hold state unchanged.
        if (ID == this.holdingPlayerID)
        {
            isHeld = false;
            holdingPlayerID = Steamworks.CSteamID.Nil;
            if (doorAnimator != null)
            {
                doorAnimator.SetInteger("StateIndex", 0);
            }
            HandleDoorProgressAnimators(0);
            if (canvasHelper != null)
            {
                canvasHelper.SetLoadCircle(0f);
            }

            if (networkSend)
            {
                var toggleHeld = new Message_ToggleHeld(Messages.Toggle_Held, network.NetworkIDManager, ObjectIndex, false, network.LocalSteamID);
                if (Raft_Network.IsHost)
                {

                    network.RPC(toggleHeld, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    network.SendP2P(network.HostID, toggleHeld, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }

        // These sounds play only if nobody is holding after the check above. A mismatched release
        // during someone else's hold therefore makes no sound.
        if (emitter_handleSpin != null && emitter_handleSpin.IsPlaying() && !isHeld)
        {
            emitter_handleSpin.TriggerQue();
        }

        if (emitter_doorOpen != null && !isHeld)
        {
            emitter_doorOpen.Stop();
        }
        if (emitter_doorClose != null && !isHeld)
        {
            emitter_doorClose.Play();
        }
    }

    /// <summary>
    /// Reached from Held once progress reaches holdDuration, and from RestoreRGDSave for a saved
    /// completion. It does not check isCompleted, so a second call repeats the sounds and raises
    /// OnCompletion again.
    /// </summary>
    public void CompleteChallenge()
    {
        isCompleted = true;
        HoldProgress = holdDuration;
        if (doorAnimator != null)
        {
            doorAnimator.SetInteger("StateIndex", 2);
        }
        HandleDoorProgressAnimators(0);
        SetDoorProgressAnimatorsTime(1f);

        // Clears the load ring only when the local player was the one holding.
        if (holdingPlayerID != Steamworks.CSteamID.Nil && holdingPlayerID == network.LocalSteamID)
        {
            UpdateUIChannelRing(0f);
        }

        // Sound
        if (emitter_handleSpin != null && emitter_handleSpin.IsPlaying())
        {
            emitter_handleSpin.TriggerQue();
        }
        if (emitter_doorComplete != null)
        {
            emitter_doorComplete.Stop();
            emitter_doorComplete.Play();
        }
        if (lights != null)
        {
            lights.SetActiveSafe(true);
        }
        SetShimmerState(false);
        OnCompletion?.Invoke(this);
    }
    /// <summary>
    /// Reuses one lazily created MaterialPropertyBlock. Reading each renderer's current block
    /// before setting "_Shimmer" keeps that renderer's other overrides. The value written is 1 or
    /// 0.
    /// </summary>
    private void SetShimmerState(bool shimmer)
    {
        if (matPropBlock == null)
        {
            matPropBlock = new MaterialPropertyBlock();
        }
        foreach (var renderer in shimmerRenderers)
        {
            if (renderer != null)
            {
                float value = shimmer ? 1f : 0f;
                renderer.GetPropertyBlock(matPropBlock);
                matPropBlock.SetFloat("_Shimmer", value);
                renderer.SetPropertyBlock(matPropBlock);
            }
        }
    }

    #region Channeling
    private void UpdateUIChannelRing(float normalizedFill)
    {
        if (canvasHelper != null)
        {
            canvasHelper.SetLoadCircle(normalizedFill);
        }
    }

    /// <summary>
    /// With holdDuration 5, progress of 2.5 fills the ring to 0.5. At 4.99 plus a delta of 0.02 it
    /// reaches 5.01, which is at least 5, so the challenge completes. Because isCompleted is then
    /// true, the ring is not refilled here.
    /// </summary>
    private void Held()
    {
        HoldProgress += Time.deltaTime;
        if (HoldProgress >= holdDuration)
        {
            CompleteChallenge();
        }

        if (!isCompleted && holdingPlayerID == network.LocalSteamID && HoldProgress > 0f)
        {
            UpdateUIChannelRing(HoldProgress / holdDuration);
        }
    }
    private void NotHeld()
    {
        HoldProgress = 0f;
    }
    #endregion

    /// <summary>
    /// Calls ManuallySpawn on each spawner in array order, pausing durationBetweenSpawn seconds
    /// after each one, including the last.
    /// </summary>
    private IEnumerator FirstInteractionSpawn()
    {
        foreach (LandmarkEntitySpawner spawner in spawner.spawners)
        {
            spawner.ManuallySpawn();
            yield return new WaitForSeconds(durationBetweenSpawn);
        }
    }

    /// <summary>
    /// A speed of 1 plays the door progress animations and 0 freezes them where they are.
    /// </summary>
    private void HandleDoorProgressAnimators(float speed)
    {
        if (doorProgressAnimators == null)
        {
            return;
        }
        foreach (var animator in doorProgressAnimators)
        {
            if (animator != null)
            {
                animator.SetFloat("SpeedModifyer", speed);
            }
        }
    }

    /// <summary>
    /// Replays each animator's current layer-0 state from the given normalized point. For example,
    /// 0.4 jumps 40% of the way through the state.
    /// </summary>
    private void SetDoorProgressAnimatorsTime(float normalizedtime)
    {
        foreach (var animator in doorProgressAnimators)
        {
            if (animator != null)
            {
                var stateHash = animator.GetCurrentAnimatorStateInfo(0);
                animator.Play(stateHash.fullPathHash, -1, normalizedtime);
            }
        }
    }


    #region Save & Read

    public RGD_LandmarkItem_SeleneFightChallenge GetRGDSave()
    {
        return new RGD_LandmarkItem_SeleneFightChallenge(landmarkItem, this);
    }
    /// <summary>
    /// A saved progress of 2 with holdDuration 5 places the animators at 0.4. Any progress above
    /// the duration is clamped to 1. A saved completion replays CompleteChallenge, which plays its
    /// sounds and raises OnCompletion.
    /// </summary>
    public void RestoreRGDSave(RGD_LandmarkItem_SeleneFightChallenge landmarkItem)
    {
        this.isFirstInteraction = !landmarkItem.firstInteractionCompleted;
        this.isCompleted = landmarkItem.complete;
        HoldProgress = landmarkItem.holdProgress;
        // Progress animators
        SetDoorProgressAnimatorsTime(Mathf.Clamp01(this.holdProgress / this.holdDuration));
        if (this.isCompleted)
        {
            this.CompleteChallenge();
        }
    }
    #endregion

    #region Network Messages
    /// <summary>
    /// Toggle_Held is handled here, and every other message type goes to the base class. The host
    /// applies a toggle only if it differs from its current isHeld, and returns whether it did. A
    /// client always applies the toggle and returns false.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {

        switch (msg.Type)
        {
            case Messages.Toggle_Held:
                var message = msg as Message_ToggleHeld;
                // A message of the wrong class leaves the switch and falls through to
                // base.Deserialize.
                if (message == null)
                {
                    break;
                }
                if (Raft_Network.IsHost)
                {
                    bool changed = false;

                    if (isHeld != message.toggledValue)
                    {
                        changed = true;
                    }

                    if (changed)
                    {
                        if (message.toggledValue == true)
                        {
                            this.StartHolding(message.SteamID, networkSend: false);
                        }
                        else
                        {
                            this.StopHolding(message.SteamID, networkSend: false);
                        }
                    }

                    return changed;
                }
                else
                {
                    if (message.toggledValue == true)
                    {
                        this.StartHolding(message.SteamID, networkSend: false);
                    }
                    else
                    {
                        this.StopHolding(message.SteamID, networkSend: false);
                    }
                    // The client forces isHeld to the received value, because StopHolding leaves
                    // it unchanged when the SteamID does not match the recorded holder.
                    this.isHeld = message.toggledValue;
                    return false;
                }
        }

        return base.Deserialize(msg, remoteID);
    }
    #endregion
}
