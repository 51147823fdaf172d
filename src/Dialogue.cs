/*
 * Plays an NPC's voice data, keeps playback in step over the network, and holds a static registry
 * of tracked instances that subtitle code picks from. An interaction through OnIsRayed or another
 * caller goes to PlayNextVoice_Networked or PlayVoice_Networked. There the host plays locally and
 * broadcasts a Message_Dialogue, while a client only sends its request to the host, where the
 * forwarder calls PlayVoice(Message_Dialogue, ...). PlayVoice reuses or creates one cached
 * instance per SO_VoiceData, makes it current and advances a cyclic index. Instance events are
 * re-raised through this component's own actions, which the head tracking, lip sync and unlock
 * components subscribe to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class Dialogue : MonoBehaviour, IRaycastable
{
    /// <summary>
    /// Must be set for networked playback, because PlayVoice_Networked does nothing without it. Its
    /// ObjectIndex is the address that Message_Dialogue carries.
    /// </summary>
    [SerializeField] private MonoBehaviour_ID_Network networkBehaviourID;
    public MonoBehaviour_ID_Network NetworkMessageReciever => networkBehaviourID;

    public static System.Action<SO_VoiceData.Instance_VoiceData> OnVoiceDataTracked;
    public static System.Action<SO_VoiceData.Instance_VoiceData> OnVoiceDataUnTracked;
    /// <summary>
    /// Static registry shared by every Dialogue, kept by TrackDialogue and UnTrackDialogue, which
    /// also raise the matching events. List.Add accepts duplicates and Remove takes out only the
    /// first match.
    /// </summary>
    public static List<SO_VoiceData.Instance_VoiceData> ActiveTrackedDialogues = new List<SO_VoiceData.Instance_VoiceData>();

    public Action<SO_VoiceData.Instance_VoiceData> OnVoiceDataPlayed;
    public Action<SO_VoiceLine> OnVoiceLinePlayed;
    public Action<SO_VoiceData.Instance_VoiceData> OnVoiceDataCancelled;

    public SO_VoiceActor voiceActor;
    public List<SO_VoiceData> voiceDatas;
    /// <summary>
    /// Instance last started by PlayVoice. CancelVoice clears it, and so does the OnCanceled
    /// handler when that same instance is cancelled. IsVoiceActive only checks whether it is
    /// non-null.
    /// </summary>
    public SO_VoiceData.Instance_VoiceData currentDialogueInstance;
    /// <summary>
    /// Cache holding at most one instance per SO_VoiceData. CreateInstanceFromVoiceData fills it,
    /// called from PlayVoice only when GetInstanceFromVoiceData finds nothing.
    /// </summary>
    private List<SO_VoiceData.Instance_VoiceData> voiceDataInstances = new List<SO_VoiceData.Instance_VoiceData>();

    [SerializeField] private bool playRandomVoiceData = false;
    [SerializeField] private bool lookAtPlayerWhenTalking = false;

    [SerializeField] private Transform rotateParent;
    [SerializeField] private float rotateSpeed = 1;
    [SerializeField] private float subtitleDistance = 50;

    public bool IsVoiceActive => currentDialogueInstance != null;
    public float SubtitleDistance => subtitleDistance;
    [HideInInspector]
    public bool allowTalkingAnimator = true;
    
    public AnimatorController animatorController;
    
    /// <summary>
    /// Static and set by every Dialogue's Start. The distance checks in
    /// GetLocalPlayersPrioritizedDialogue and the sender fields in PlayVoice_Networked read it, so
    /// a Start must have run first.
    /// </summary>
    protected static Network_Player localPlayer;

    private DisplayTextManager displayTextManager;
    /// <summary>
    /// Entry queued by PlayVoice for the next non-random play. It wraps to 0 past the end of
    /// voiceDatas.
    /// </summary>
    private int nextPlayableDataIndex;

    /// <summary>
    /// True when any tracked instance, from any Dialogue, uses this exact asset.
    /// </summary>
    public static bool IsDialogueActive(SO_VoiceData voiceData)
    {
        foreach (var instance in ActiveTrackedDialogues)
        {
            if (instance.voiceData == voiceData)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Chooses the subtitle to show from the active tracked instances. A 3D instance is skipped
    /// when it is beyond its Dialogue's SubtitleDistance. It is also skipped when it is farther
    /// than the nearest seen so far while the current pick has equal or higher priority. 2D
    /// instances keep distance 0 and skip both checks. A candidate replaces the pick when its
    /// priority is at least as high, unless the pick was started by the local player and the
    /// candidate was not. Example: A (priority 1, 10 m) then B (priority 1, 20 m) gives A, since 20
    /// &gt; 10 and 1 &gt;= 1 skip B.
    /// </summary>
    public static SO_VoiceData.Instance_VoiceData GetLocalPlayersPrioritizedDialogue()
    {
        SO_VoiceData.Instance_VoiceData prioritizedDialogue = null;
        float smallestDistance = float.MaxValue;
        foreach (var instance in ActiveTrackedDialogues)
        {
            if (instance != null && instance.AttachedDialogue != null && instance.isActive)
            {
                float distance = 0;
                if (!instance.voiceData.twoDimensional)
                {
                    distance = Vector3.Distance(instance.AttachedDialogue.transform.position, localPlayer.transform.position);
                    if (distance > instance.AttachedDialogue.SubtitleDistance || (distance > smallestDistance && prioritizedDialogue != null && prioritizedDialogue.voiceData.priority >= instance.voiceData.priority))
                    {
                        continue; // Ignore the dialogue is it is too far away and not prioritized
                    }
                    smallestDistance = distance;
                }

                if (prioritizedDialogue == null || (prioritizedDialogue.voiceData.priority <= instance.voiceData.priority && !(prioritizedDialogue.startedPlayer == localPlayer && instance.startedPlayer != localPlayer))) //Using '<=' instead of '<' otherwise the previous tracked players interupt the local player if other players talk at the same time
                {
                    prioritizedDialogue = instance;
                }
            }
        }
        return prioritizedDialogue;
    }

    public static bool IsPlaying3DDialogue()
    {
        foreach (var instance in ActiveTrackedDialogues)
        {
            if (instance != null && !instance.voiceData.twoDimensional)
            {
                return true;
            }
        }
        return false;
    }
    
    public static bool IsPlaying2DDialogue()
    {
        foreach (var instance in ActiveTrackedDialogues)
        {
            if (instance != null && instance.voiceData.twoDimensional)
            {
                return true;
            }
        }
        return false;
    }

    public static void TrackDialogue(SO_VoiceData.Instance_VoiceData instance)
    {
        ActiveTrackedDialogues.Add(instance);
        OnVoiceDataTracked?.Invoke(instance);
    }

    public static void UnTrackDialogue(SO_VoiceData.Instance_VoiceData instance)
    {
        ActiveTrackedDialogues.Remove(instance);
        OnVoiceDataUnTracked?.Invoke(instance);
    }

    /// <summary>
    /// Plays the first entry locally, with no player and no network message. It throws if
    /// voiceDatas is empty.
    /// </summary>
    private void Odin_PlayVoiceData()
    {
        PlayVoice(voiceDatas[0], null);
    }

    /// <summary>
    /// While no instance of this dialogue is active, shows the talk prompt and starts the next
    /// voice data for the local player over the network on an Interact press. While one is active,
    /// the prompt is hidden and the key is ignored here.
    /// </summary>
    public void OnIsRayed()
    {
        if (currentDialogueInstance != null && currentDialogueInstance.isActive)
        {
            if (displayTextManager != null)
            {
                displayTextManager.HideDisplayTexts();
            }
        }
        else
        {
            if (displayTextManager != null)
            {
                // Sets itemX before the prompt text is built. An actor without an asset gives an
                // empty name.
                LocalizationParameters.itemX = voiceActor != null ? voiceActor.displayName : string.Empty;
                displayTextManager.ShowText(Helper.GetTerm("Game/TalkToX"), MyInput.Keybinds["Interact"].MainKey, 0, 0);
            }
            
            if (MyInput.GetButtonDown("Interact"))
            {
                if (displayTextManager != null)
                {
                    displayTextManager.HideDisplayTexts();
                }
                
                if (voiceDatas != null)
                {
                    PlayNextVoice_Networked(localPlayer);   
                }
                else
                {
                    Debug.LogError("No voicedata is assigned", gameObject);
                }
            }
        }
    }

    public void OnRayEnter()
    {
    }

    public void OnRayExit()
    {
        if (displayTextManager != null)
        {
            displayTextManager.HideDisplayTexts();
        }
    }

    /// <summary>
    /// Cancels a running instance so its listeners get OnCanceled. This is skipped while the game
    /// is quitting.
    /// </summary>
    public void OnDestroy()
    {
        if (currentDialogueInstance != null && !GameManager.IsQuittingGame)
        {
            currentDialogueInstance.Cancel(true);
        }
    }
    
    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
        displayTextManager = ComponentManager<DisplayTextManager>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;
    }

    /// <summary>
    /// Each frame updates the Talking flag. When enabled, it also eases rotateParent toward the
    /// player who started the voice, or back to its parent's forward (its own when it has no
    /// parent) while silent. Lerp by deltaTime * rotateSpeed closes a fraction of the remaining
    /// angle each frame, so higher speeds turn faster.
    /// </summary>
    public virtual void Update()
    {
        HandleTalkingAnimator();
        if (lookAtPlayerWhenTalking)
        {
            if (IsVoiceActive)
            {
                Network_Player player = currentDialogueInstance.startedPlayer; 
                if (player != null)
                {
                    Vector3 dir = player.transform.position - transform.position;
                    // Zeroing y limits the turn to yaw when the player stands higher or lower.
                    dir.y = 0;
                    rotateParent.rotation = Quaternion.Lerp(rotateParent.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * rotateSpeed);
                }
            }
            else
            {
                Vector3 dir = rotateParent.parent != null ? rotateParent.parent.forward : rotateParent.forward;
                rotateParent.rotation = Quaternion.Lerp(rotateParent.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * rotateSpeed);
            }
        }
    }

    /// <summary>
    /// Random play picks 0 to Count-1, because Random.Range's integer upper bound is exclusive.
    /// Otherwise it uses the cyclic nextPlayableDataIndex. voiceDatas needs at least one entry.
    /// </summary>
    public void PlayNextVoice_Networked(Network_Player player)
    {
        int index = playRandomVoiceData ? UnityEngine.Random.Range(0, voiceDatas.Count) : nextPlayableDataIndex;
        PlayVoice_Networked(voiceDatas[index], player);
    }

    /// <summary>
    /// A voiceLineIndex of -1 is resolved here from the data's play mode, so the message carries a
    /// concrete line. The host plays at once and sends the message reliably to the others with the
    /// data's list index. A client sends -1 as the data index to the host and plays nothing itself
    /// here.
    /// </summary>
    public void PlayVoice_Networked(SO_VoiceData vD, Network_Player player, int voiceLineIndex = -1)
    {
        if (networkBehaviourID != null)
        {
            if (voiceLineIndex == -1)
            {
                voiceLineIndex = vD.GetVoiceLineFromPlayMode();
            }
            
            Message_Dialogue message = new Message_Dialogue(Messages.Dialogue, localPlayer.Network.NetworkIDManager, localPlayer.steamID, networkBehaviourID.ObjectIndex, Raft_Network.IsHost ? GetIndexFromData(vD) : -1, voiceLineIndex);
            if (Raft_Network.IsHost)
            {
                PlayVoice(vD, player, voiceLineIndex);
                localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
            else
            {
                localPlayer.Network.SendP2P(localPlayer.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    /// <summary>
    /// On the host, a data index of -1 is replaced the same way PlayNextVoice_Networked chooses
    /// one. An out-of-range index on any peer makes GetDataFromIndex return null, and the message
    /// is dropped.
    /// </summary>
    public void PlayVoice(Message_Dialogue msg, Network_Player player)
    {
        if (Raft_Network.IsHost && msg.voiceDataIndex == -1)
        {
            msg.voiceDataIndex = playRandomVoiceData ? UnityEngine.Random.Range(0, voiceDatas.Count) : nextPlayableDataIndex;
        }
        
        SO_VoiceData vD = GetDataFromIndex(msg.voiceDataIndex);
        if (vD != null)
        {
            PlayVoice(vD, player, msg.voiceLineIndex);
        }
    }

    /// <summary>
    /// Reuses the cached instance for vD or makes one, marks it current with its starting player,
    /// plays it and queues the following entry. Example with three entries: playing index 2 gives
    /// 3, which wraps to 0. GetIndexFromData returns 0 for data missing from the list, so such a
    /// play queues index 1 when there are at least two entries.
    /// </summary>
    public void PlayVoice(SO_VoiceData vD, Network_Player player, int voiceLineIndex = -1)
    {
        SO_VoiceData.Instance_VoiceData foundInstance = GetInstanceFromVoiceData(vD);
        if (foundInstance == null)
        {
            foundInstance = CreateInstanceFromVoiceData(vD);
        }

        currentDialogueInstance = foundInstance;
        currentDialogueInstance.startedPlayer = player;
        currentDialogueInstance.Play(this, voiceLineIndex);

        nextPlayableDataIndex = GetIndexFromData(vD) + 1;
        if (nextPlayableDataIndex >= voiceDatas.Count)
        {
            nextPlayableDataIndex = 0;
        }
    }

    /// <summary>
    /// Cancels and clears the current instance, and does nothing when none is set.
    /// </summary>
    public void CancelVoice()
    {
        if (currentDialogueInstance != null)
        {
            currentDialogueInstance.Cancel(true);
            currentDialogueInstance = null;
        }
    }

    private void HandleTalkingAnimator()
    {
        if (animatorController != null)
        {
            animatorController.SetBool("Talking", allowTalkingAnimator && IsVoiceActive);
        }
    }

    /// <summary>
    /// Wires the new instance's events to this Dialogue's actions. The cancel handler clears
    /// currentDialogueInstance only while it is still this instance, so cancelling an older
    /// instance does not drop a newer current one.
    /// </summary>
    private SO_VoiceData.Instance_VoiceData CreateInstanceFromVoiceData(SO_VoiceData vD)
    {
        SO_VoiceData.Instance_VoiceData instance = new SO_VoiceData.Instance_VoiceData(vD, null);
        instance.OnStarted += (instance) =>
        {
            OnVoiceDataPlayed?.Invoke(instance);
        };
        instance.OnCanceled += (instance) =>
        {
            if (instance == currentDialogueInstance)
            {
                currentDialogueInstance = null;
            }
            OnVoiceDataCancelled?.Invoke(instance);
        };
        instance.OnVoiceLinePlayed += (voiceLine) =>
        {
            OnVoiceLinePlayed?.Invoke(voiceLine);
        };

        voiceDataInstances.Add(instance);
        return instance;
    }

    private SO_VoiceData.Instance_VoiceData GetInstanceFromVoiceData(SO_VoiceData vD)
    {
        foreach (var instance in voiceDataInstances)
        {
            if (instance != null && instance.voiceData == vD)
            {
                return instance;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null instead of throwing for negative or too-large indexes, such as the -1 a client
    /// sends.
    /// </summary>
    private SO_VoiceData GetDataFromIndex(int index)
    {
        if (index < 0 || index >= voiceDatas.Count) return null;
        return voiceDatas[index];
    }

    /// <summary>
    /// Skips null slots. Data that is not found returns 0, the same index as the first entry.
    /// </summary>
    private int GetIndexFromData(SO_VoiceData data)
    {
        for (int i = 0; i < voiceDatas.Count; i++)
        {
            SO_VoiceData voiceData = voiceDatas[i];
            if (voiceData == null)
            {
                continue;
            }
            if (voiceData == data)
            {
                return i;
            }
        }
        return 0;
    }
}
