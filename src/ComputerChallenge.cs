/*
 * Coordinates a set of keypads that must all be solved within one shared countdown to open a quest
 * door. The host decides each outcome and relays it to every peer. Awake subscribes to each
 * keypad's completion event. The first keypad solved while no countdown runs makes the host
 * broadcast a start and set the timer to maxTimer. If the timer runs out, the host broadcasts a
 * reset that clears every solved keypad; if all keypads are solved first, it broadcasts
 * completion, which marks the challenge done and moves the door to state index 1.
 */
using UnityEngine;
using Steamworks;
using Sirenix.Serialization;
public class ComputerChallenge : MonoBehaviour_ID_Network
{
    [SerializeField]
    private float maxTimer = 15f;
    public float ChallengeTimer { get { return timer; } }
    public bool IsComplete { get { return isComplete; } }
    [SerializeField]
    private QuestInteractable lockedDoor;
    [SerializeField]
    private Keypad_ComputerChallenge[] computerKeypads;

    Raft_Network network;
    private float timer;

    bool isComplete = false;

    void Awake()
    {
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }
        foreach (Keypad_ComputerChallenge keypad in computerKeypads)
        {
            // Since C# 5 each foreach iteration gets its own loop variable, so each lambda passes
            // its own keypad rather than the last one.
            keypad.OnCodeComplete += () => OnKeyPadComplete(keypad);
            keypad.AssignComputerChallengeReference(this);
        }
    }

    void Update()
    {
        // A timer of zero means idle, so the countdown runs only after StartTimer has armed it and
        // stops for good once the challenge is complete.
        if (timer > 0 && !IsComplete)
        {
            timer -= Time.deltaTime;
            // Every peer decrements its own copy of the timer, but only the host acts on expiry,
            // broadcasting the reset and then applying it locally; on clients, reaching zero only
            // stops the countdown.
            if (timer <= 0 && Raft_Network.IsHost)
            {
                if (network == null)
                {
                    network = ComponentManager<Raft_Network>.Value;
                }
                network.RPC(new Message_NetworkBehaviour_ID(Messages.ComputerChallenge_ResetTimer, network.NetworkIDManager, ObjectIndex), Target.All, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                ResetTimer();
            }
        }
    }

    void OnKeyPadComplete(Keypad_ComputerChallenge keypad)
    {
        if (keypad == null)
        {
            return;
        }
        if (isComplete)
        {
            return;
        }
        // The keypad is marked solved on whichever peer raised the event, while the decision about
        // the timer or completion below is taken only on the host.
        keypad.SetCodeComplete();
        if (Raft_Network.IsHost)
        {
            bool allKeyPadsAreComplete = true;
            foreach (Keypad_ComputerChallenge comKeypad in computerKeypads)
            {
                if (!comKeypad.CodeCompleted)
                {
                    allKeyPadsAreComplete = false;
                    break;
                }
            }
            if (!allKeyPadsAreComplete)
            {
                // A countdown that is already running is left alone, so later keypads do not
                // extend it. Example: with maxTimer 15 and three keypads, solving the first arms
                // 15 seconds, and the other two must be solved before it reaches zero or all three
                // are cleared.
                if (timer <= 0)
                {
                    if (network == null)
                    {
                        network = ComponentManager<Raft_Network>.Value;
                    }
                    network.RPC(new Message_NetworkBehaviour_ID(Messages.ComputerChallenge_StartTimer, network.NetworkIDManager, ObjectIndex), Target.All, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    StartTimer();
                }
            }
            else
            {
                if (network == null)
                {
                    network = ComponentManager<Raft_Network>.Value;
                }
                network.RPC(new Message_NetworkBehaviour_ID(Messages.ComputerChallenge_Complete, network.NetworkIDManager, ObjectIndex), Target.All, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                CompleteChallenge();
            }
        }
    }

    void StartTimer()
    {
        timer = maxTimer;
    }

    void ResetTimer()
    {
        // Zeroing the timer returns the challenge to idle, so the next solved keypad starts a
        // fresh countdown.
        timer = 0;
        foreach (Keypad_ComputerChallenge keypad in computerKeypads)
        {
            if (keypad.CodeCompleted)
            {
                keypad.ResetCodeCompleted();
            }
        }
    }

    void CompleteChallenge()
    {
        // Setting isComplete stops Update's countdown and makes OnKeyPadComplete ignore any later
        // keypad events.
        isComplete = true;
        timer = 0;
        foreach (Keypad_ComputerChallenge keypad in computerKeypads)
        {
            keypad.OnCompleteChallenge();
        }
        lockedDoor.SetNewObjectStateIndex(1);
    }

    public RGD_LandmarkItem_ComputerChallenge GetRGDSave()
    {
        return new RGD_LandmarkItem_ComputerChallenge(GetComponent<LandmarkItem>()) { complete = isComplete };
    }

    /// <summary>
    /// The save holds only the completed flag, so an incomplete save leaves the keypads and timer
    /// at their defaults.
    /// </summary>
    public void RestoreRGDSave(RGD_LandmarkItem_ComputerChallenge rgd)
    {
        if (rgd.complete)
        {
            CompleteChallenge();
        }
    }

    /// <summary>
    /// Each challenge message replays on the receiving peer the same local step the host already
    /// ran; other message types go to the base class.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.ComputerChallenge_StartTimer:
                StartTimer();
                return false;
            case Messages.ComputerChallenge_ResetTimer:
                ResetTimer();
                return false;
            case Messages.ComputerChallenge_Complete:
                CompleteChallenge();
                return false;
            default:
                return base.Deserialize(msg, remoteID);
        }
    }
}
