/*
 * Keeps the unlocked note indexes and unlocked frequency landmark types in static lists, and
 * registers itself as the ComponentManager NoteBook. It also plays notebook voice lines through
 * its Dialogue. The host assigns the network object index, and clients take it from the
 * NoteBook_Create message in Deserialize. UnlockSpecificNoteNetworked starts an unlock: the host
 * broadcasts and applies it, while a client only sends it to the host. Received unlock messages
 * are applied through UnlockSpecificNoteWithUniqueNoteIndex. The static lists and callback outlive
 * the instance, so OnDestroy empties them.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteBook : MonoBehaviour_ID_Network
{
    /// <summary>
    /// Raised with the note index whenever a note is added or removed; OnDestroy sets it to null,
    /// dropping every subscriber.
    /// </summary>
    public static System.Action<uint> OnIndexUnlock;

    public static List<int> unlockedNoteBookIndexes = new List<int>();

    public static List<ChunkPointType> unlockedChunkPointType = new List<ChunkPointType>();

    public Dialogue dialogue;

    Raft_Network network;
    NotificationManager notificationManager;
    Network_Player localPlayer;
    Vector2Int latestNoteIndex = new Vector2Int(0, 0);

    private void Awake()
    {
        ComponentManager<NoteBook>.Value = this;
    }

    void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        notificationManager = ComponentManager<NotificationManager>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;

        // Landmark_Big's frequency is unlocked every session without any note.
        UnlockFrequency(ChunkPointType.Landmark_Big);

        // Only the host assigns the index. Clients replace it when NoteBook_Create arrives, and
        // AddNetworkID below runs on both.
        if (Raft_Network.IsHost)
        {
            ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
        }

        NetworkIDManager.AddNetworkID(this);

        Dialogue.OnVoiceDataTracked += OnVoiceDataTracked;
    }

    private void Update()
    {
        if (dialogue != null && dialogue.IsVoiceActive && dialogue.currentDialogueInstance.voiceData.canBeCanceled)
        {
            if(MyInput.GetButtonDown("NoteBookStop"))
            {
                StopDialogue();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Emptying the shared lists here makes a later session start with nothing unlocked.
        if (unlockedNoteBookIndexes != null)
        {
            unlockedNoteBookIndexes.Clear();
        }

        if (unlockedChunkPointType != null)
        {
            unlockedChunkPointType.Clear();
        }

        OnIndexUnlock = null;

        Dialogue.OnVoiceDataTracked -= OnVoiceDataTracked;

        StopDialogue();

        NetworkIDManager.RemoveNetworkID(this);
    }

    void OnVoiceDataTracked(SO_VoiceData.Instance_VoiceData instance)
    {
        // Yields to other tracked dialogue: when a tracked voice starts and more than one is
        // active, the notebook's line is cancelled.
        if(dialogue.IsVoiceActive && Dialogue.ActiveTrackedDialogues.Count > 1)
        {
            dialogue.CancelVoice();
        }
    }

    public void PlayDialogue(SO_VoiceActor actor, SO_VoiceData voiceData)
    {
        StopDialogue();

        if (dialogue == null) { return; }

        dialogue.voiceActor = actor;
        dialogue.PlayVoice(voiceData, null, voiceData.GetVoiceLineFromPlayMode());
    }

    public void StopDialogue()
    {
        if (dialogue == null) { return; }

        dialogue.CancelVoice();
    }

    public bool IsPlayingVoiceData(SO_VoiceData voiceData)
    {
        if (dialogue == null) { return false; }

        return dialogue.currentDialogueInstance != null && dialogue.currentDialogueInstance.voiceData == voiceData;
    }

    public void UnlockAllNotes()
    {
        if (network.GetLocalPlayer().NoteBookUI != null)
        {
            foreach (var note in network.GetLocalPlayer().NoteBookUI.GetAllNotes())
            {
                if (!note.isUnlocked)
                {
                    // Passes no notification, so unlocking everything shows none; on a client each
                    // note becomes one message to the host.
                    UnlockSpecificNoteNetworked(note.noteIndex, false);
                }
            }
        }
    }

    public void UnlockSpecificNoteNetworked(int noteIndex, bool showNotification)
    {
        // Addressed to the network's NetworkIDManager behaviour, with this notebook's ObjectIndex
        // as the ID and isUnlocked fixed to true.
        Message_NoteBook_SetNoteState message = new Message_NoteBook_SetNoteState(Messages.NoteBook_SetNoteUnlockState, network.NetworkIDManager, ObjectIndex, noteIndex, true, showNotification);

        if (Raft_Network.IsHost)
        {
            if (network.NetworkIDManager != null)
            {
                // The host sends reliably to the other peers on the game channel, then applies the
                // unlock locally.
                network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }

            UnlockSpecificNoteWithUniqueNoteIndex(noteIndex, true, showNotification);
        }
        else
        {
            if (network.NetworkIDManager != null)
            {
                // A client only sends to the host; nothing changes locally in this method.
                network.SendP2P(network.HostID, message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    public bool UnlockSpecificNoteWithUniqueNoteIndex(int p_noteIndex, bool toUnlock, bool showNotification)
    {
        bool result = false;
        if (toUnlock)
        {
            // An index already present returns false before any callback, frequency unlock or
            // notification, so these run once per note.
            if (unlockedNoteBookIndexes.Contains(p_noteIndex))
            {
                return false;
            }

            unlockedNoteBookIndexes.Add(p_noteIndex);
            result = true;
        }
        else
        {
            // Removal returns true whether or not the index was present.
            unlockedNoteBookIndexes.Remove(p_noteIndex);
            result = true;
        }

        if (OnIndexUnlock != null)
        {
            // Fires for removals too. A negative index wraps on the uint cast, so -1 becomes
            // 4294967295.
            OnIndexUnlock((uint)p_noteIndex);
        }

        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        NoteBookNote note = null;
        if (localPlayer != null)
        {
            note = localPlayer.NoteBookUI.GetNoteFromIndex(p_noteIndex);

            // A frequency thumbnail note unlocks its landmark's frequency only when unlocking;
            // locking leaves the frequency list unchanged.
            if (note != null && note.isFrequencyThumbnail && toUnlock)
            {
                UnlockFrequency(note.thumbNailLandmarkType);
            }
        }

        if (showNotification)
        {
            notificationManager.ShowNotification("NoteBookNote");

            // With auto-play on, a voiced note plays as it unlocks. Button_PlayAndStop toggles, so
            // if that note's line is already playing it stops instead.
            if (GeneralSettingsBox.AutoPlayNotes)
            {
                if (localPlayer != null)
                {
                    if(note != null)
                    {
                        if(note.IsUsingPlayVoiceSystem)
                        {
                            note.Button_PlayAndStop();
                        }
                    }
                }
            }
        }

        return result;
    }

    public static void UnlockFrequency(ChunkPointType chunkPointType)
    {
        unlockedChunkPointType.AddUniqueOnly(chunkPointType);
    }

    public static bool HasUnlockedFrequencyNoteAtDestination(ChunkPointType destination)
    {
        // Each listed landmark maps to one fixed note index that must be unlocked. Landmark_Big
        // and every other type return false.
        switch (destination)
        {
            case ChunkPointType.Landmark_RadioTower:
                return unlockedNoteBookIndexes.Contains(2);
            case ChunkPointType.Landmark_Vasagatan:
                return unlockedNoteBookIndexes.Contains(17);
            case ChunkPointType.Landmark_Balboa:
                return unlockedNoteBookIndexes.Contains(901);
            case ChunkPointType.Landmark_CaravanIsland:
                return unlockedNoteBookIndexes.Contains(43);
            case ChunkPointType.Landmark_Tangaroa:
                return unlockedNoteBookIndexes.Contains(53);
            case ChunkPointType.Landmark_VarunaPoint:
                return unlockedNoteBookIndexes.Contains(60);
            default:
                return false;
        }
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.NoteBook_Create:
                Message_NoteBook_Create unlockMsg = msg as Message_NoteBook_Create;

                // The client adopts the index sent by the host before restoring the snapshot.
                ObjectIndex = unlockMsg.NetworkID_ObjectIndex;

                unlockMsg.RestoreNoteBook();
                return false;

            case Messages.NoteBook_SetNoteUnlockState:
                Message_NoteBook_SetNoteState setNoteStateMsg = msg as Message_NoteBook_SetNoteState;

                // Returns false for a duplicate unlock and true otherwise.
                return UnlockSpecificNoteWithUniqueNoteIndex(setNoteStateMsg.noteIndex, setNoteStateMsg.isUnlocked, setNoteStateMsg.showNotification);

            case Messages.NoteBook_FlipPage:
                Message_NoteBook_ChangePage flipPageMsg = msg as Message_NoteBook_ChangePage;

                // Applied to the notebook of the player named in the message, who is not
                // necessarily the local one.
                NoteBookUI flipPagePlayer = network.GetPlayerFromID(flipPageMsg.SteamID).NoteBookUI;
                if (flipPagePlayer != null)
                {
                    flipPagePlayer.FlipToPageLocally((uint)flipPageMsg.pageIndex);
                }

                return true;

            case Messages.NoteBook_SetBookVisibleState:
                Message_NoteBook_SetBookVisibleState setBookVisiblity = msg as Message_NoteBook_SetBookVisibleState;

                NoteBookUI setVisiblityPlayer = network.GetPlayerFromID(setBookVisiblity.SteamID).NoteBookUI;
                if (setVisiblityPlayer != null)
                {
                    // Uses the same player lookup as the page flip and opens or closes that
                    // player's notebook.
                    setVisiblityPlayer.SetBookActive(setBookVisiblity.setEnabled, false);
                }

                return true;

            case Messages.Dialogue:
                Message_Dialogue message_Dialogue = msg as Message_Dialogue;
                if (msg != null)
                {
                    dialogue.PlayVoice(message_Dialogue, network.GetPlayerFromID(message_Dialogue.SteamID));
                    return true;
                }
                break;

            default:
                break;
        }

        // Types not handled above go to the base implementation.
        return base.Deserialize(msg, remoteID);
    }

}
