/*
 * Runs one player's journal. It opens and closes the book in two timed steps, shows a two-page
 * spread starting at currentPageIndex, and reveals unlocked notes and held quest items. Page and
 * visibility changes are sent over the network. Note unlocks arrive through
 * NoteBook.OnIndexUnlock, which marks the note, turns to its spread and evaluates achievements.
 * Only the local player's copy reads input; other copies hide their flip arrows and turn off
 * clicking, and highestUnlockedPageIndex only grows and limits how far the reader can flip right.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Steamworks;

public class NoteBookUI : MonoBehaviour
{
    /// <summary>
    /// Raised with true or false only after the delayed second step of opening or closing finishes.
    /// </summary>
    public Action<bool> OnBookActiveChanged;
    [HideInInspector]
    public bool isDisplayed;
    [SerializeField]
    private Canvas noteBookCanvas;
    [SerializeField]
    private Renderer noteBookRenderer;
    [SerializeField]
    private Animator noteBookAnimator;
    [SerializeField]
    private GameObject leftPageFlipImage;
    [SerializeField]
    private GameObject rightPageFlipImage;
    [SerializeField]
    private SO_QuestItemColors questItemColors;
    /// <summary>
    /// Seconds between the first and second step of both opening and closing.
    /// </summary>
    [SerializeField]
    private float hideBookDelay;
    /// <summary>
    /// Index of the page shown on the left, since UpdatePages shows this page and the one after it.
    /// </summary>
    [SerializeField]
    private uint currentPageIndex;
    [SerializeField]
    private StudioEventEmitter soundemitter_FlipPage;
    [SerializeField]
    private StudioEventEmitter soundemitter_OpenBook;
    [SerializeField]
    private StudioEventEmitter soundemitter_CloseBook;
    [SerializeField]
    private Light lightSource;

    /// <summary>
    /// Filled in Awake from each note's landmarkType and read by IsAllNotesUnlockedOfType.
    /// </summary>
    public List<NoteBookNote> radarTowerNotes;
    public List<NoteBookNote> vasagatanNotes;
    public List<NoteBookNote> balboaNotes;
    public List<NoteBookNote> caravanNotes;
    public List<NoteBookNote> tangaroaNotes;
    public List<NoteBookNote> varunaNotes;
    public List<NoteBookNote> temperanceNotes;

    private NoteBookPage leftPage;
    private NoteBookPage rightPage;
    private Raft_Network network;
    private NoteBook noteBook;
    private Network_Player player;
    private NoteBookPage[] pageObjs;
    private NoteBookNote[] notes;
    private NoteBook_QuestItem[] questItemUIs;
    /// <summary>
    /// Enlarged notes are reparented under this point by NoteBookNote_Enhancer.
    /// </summary>
    public Transform enhancePoint;
    
    /// <summary>
    /// Only ever raised, in UpdatePages, to the highest page holding an unlocked note.
    /// </summary>
    uint highestUnlockedPageIndex = 0;

    private void Awake()
    {
        player = transform.GetComponentInParent<Network_Player>();
        // Inactive children are included, since hidden notes and pages must still be found.
        pageObjs = transform.GetComponentsInChildren<NoteBookPage>(true);
        notes = transform.GetComponentsInChildren<NoteBookNote>(true);
        questItemUIs = transform.GetComponentsInChildren<NoteBook_QuestItem>(true);

        // The first two pages in hierarchy order stand in until UpdatePages looks pages up by
        // index.
        leftPage = pageObjs[0];
        rightPage = pageObjs[1];
        // Must come after the notes lookup above, because it iterates that array.
        PopulateLandmarNotesListsByNoteEnum();
    }

    private void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        noteBook = ComponentManager<NoteBook>.Value;
        
        currentPageIndex = 0;
        // Notes are initialized before UpdatePages so their unlocked state is known when
        // visibility is computed. The last call applies isDisplayed without playing a sound.
        InitializeNotesAndPages();
        UpdatePages();
        DoBookDisplayToggle(true);

        // These static events are removed in OnDestroy so they stop calling into a destroyed
        // journal.
        QuestItemManager.OnQuestItemsModified += OnQuestItemsModified;
        NoteBook.OnIndexUnlock += OnIndexUnlock;

        if (!player.IsLocalPlayer)
        {
            leftPageFlipImage.SetActiveSafe(false);
            rightPageFlipImage.SetActiveSafe(false);
            noteBookCanvas.GetComponent<GraphicRaycaster>().enabled = false;
        }
    }

    private void OnDestroy()
    {
        QuestItemManager.OnQuestItemsModified -= OnQuestItemsModified;
        NoteBook.OnIndexUnlock -= OnIndexUnlock;
    }

    private void Update()
    {
        if (!player.IsLocalPlayer)
        {
            return;
        }

        // Input is ignored while any menu other than the journal is open.
        if (CanvasHelper.ActiveMenu != MenuType.None && CanvasHelper.ActiveMenu != MenuType.Journal)
        {
            return;
        }

        // IsInvoking is true while a delayed open or close step is pending, so the book cannot be
        // toggled mid-transition.
        if (!IsInvoking())
        {
            // Escape only closes the book and never opens it.
            if (CanUseNoteBook() && (MyInput.GetButtonDown("NoteBookToggle") || (isDisplayed && Input.GetKeyDown(KeyCode.Escape))))
            {
                // An enlarged note is restored to its page instantly before the book toggles.
                if (NoteBookNote_Enhancer.IsEnhacedOnNote)
                    NoteBookNote_Enhancer.currentEnhancedNote.ResetToNormal();
                
                ToggleBookActivity();
                SendBookActiveMessage();
            }
        }

        // A left click that lands on no UI element shrinks the enlarged note.
        if (NoteBookNote_Enhancer.IsEnhacedOnNote && MyInput.GetButtonDown("LMB")
            && !EventSystem.current.IsPointerOverGameObject())
        {
            NoteBookNote_Enhancer.currentEnhancedNote.ToggleEnhancement();
        }
    }

    private void OnQuestItemsModified()
    {
        UpdateQuestItemUI();
    }

    private void OnIndexUnlock(uint noteIndex)
    {
        var unlockedNote = FindNoteByIndex((int)noteIndex);
        // The note is shown and marked unlocked before the page lookup, so the spread it turns to
        // counts as having an unlocked note.
        unlockedNote.ToggleNoteGameObject(true);
        unlockedNote.isUnlocked = true;

        NoteBookPage correctPage = FindPageByNoteIndex(noteIndex);
        if (correctPage != null)
        {
            // Rounds to the left page of the spread, so page 5 becomes 4 and page 4 stays 4.
            uint p_pageIndex = correctPage.pageIndex % 2 == 0 ? correctPage.pageIndex : correctPage.pageIndex - 1;
            FlipToPageLocally(p_pageIndex);
            // Sent even when FlipToPageLocally returned false, for example when that spread was
            // already open.
            SendFlipPageMessage();
        }
        else
        {
            Debug.Log("Unable to flip to page on index unlock, page null with noteindex" + noteIndex);
        }

        AchievementHandler.EvalueateNoteBookAchievement(unlockedNote.landmarkType, this);
    }

    public NoteBookNote[] GetAllNotes()
    {
        return notes;
    }

    public NoteBookNote FindNoteByIndex(int noteIndex)
    {
        foreach (var note in notes)
        {
            if (note.noteIndex == noteIndex)
            {
                return note;
            }
        }
        return null;
    }

    public NoteBookPage FindNotePageByIndex(int pageIndex)
    {
        foreach (var pageObj in pageObjs)
        {
            if (pageObj.pageIndex == pageIndex)
            {
                return pageObj;
            }
        }
        return null;
    }

    public NoteBookPage FindPageByNoteIndex(uint noteIndex)
    {
        // Returns the first page whose notes include noteIndex, or null.
        for (int i = 0; i < pageObjs.Length; i++)
        {
            NoteBookNote[] noteBookNotes = pageObjs[i].GetNotes();
            if (noteBookNotes != null)
            {
                for (int j = 0; j < noteBookNotes.Length; j++)
                {
                    if (noteBookNotes[j].noteIndex == noteIndex)
                    {
                        return pageObjs[i];
                    }
                }
            }
        }
        return null;
    }

    public void SetPageIndex(uint index)
    {
        if (index < 0)
        {
            index = 0;
        }
        else if (index >= pageObjs.Length)
        {
            // Clamps to pageObjs.Length - 1, so with 10 pages an index of 12 becomes 9. It sets
            // the page with no unlock check and sends no message.
            index = (uint)(pageObjs.Length - 1);
        }

        currentPageIndex = index;
        UpdatePages();
    }

    public bool FlipToPageLocally(uint pageIndex)
    {
        // Returns false without change when already on that page.
        if (currentPageIndex == pageIndex)
            return false;

        uint leftPageIndex = pageIndex;
        // An even page pairs with the next page and an odd page with the previous one, so 4 pairs
        // with 5 and 5 pairs with 4.
        uint rightPageIndex = pageIndex % 2 == 0 ? leftPageIndex + 1 : leftPageIndex - 1;

        // A left page can only be shown if there are any notes unlocked on it or the page to the right
        var notebooks = GetPageFromIndex(leftPageIndex, rightPageIndex);
        bool hasUnlockedPages = false;
        foreach (var notebook in notebooks)
        {
            if (notebook != null && notebook.HasNotesUnlockedOnPage())
            {
                hasUnlockedPages = true;
                break;
            }
        }

        // Refuses to turn to a spread where neither page has an unlocked note.
        if (!hasUnlockedPages)
            return false;
        
        // Any enlarged note is restored before its page is hidden.
        if (NoteBookNote_Enhancer.IsEnhacedOnNote)
            NoteBookNote_Enhancer.currentEnhancedNote.ResetToNormal();
        
        currentPageIndex = pageIndex;
        UpdatePages();
        return true;
    }

    public bool FlipToPageNetwork(uint pageIndex)
    {
        // The flip is broadcast only when the local flip actually happened.
        if (FlipToPageLocally(pageIndex))
        {
            SendFlipPageMessage();
            return true;
        }
        return false;
    }

    public void FlipPageLeft()
    {
        // Flipping is blocked while a note is enlarged.
        if (NoteBookNote_Enhancer.IsEnhacedOnNote)
            return;

        if (currentPageIndex > 0)
        {
            // Steps back one spread, for example from page 4 to page 2.
            currentPageIndex -= 2;
            UpdatePages();
            SendFlipPageMessage();
        }

        // The flip sound plays even when nothing moves.
        PlayFlipPageSound();
    }

    public void FlipPageRight()
    {
        if (NoteBookNote_Enhancer.IsEnhacedOnNote)
            return;

        //Round to even number
        int maxPage = Mathf.FloorToInt((int)(highestUnlockedPageIndex / 2)) * 2;
        if (currentPageIndex + 2 <= maxPage)
        {
            currentPageIndex += 2;
            UpdatePages();
            SendFlipPageMessage();
        }

        PlayFlipPageSound();
    }

    public void UpdateAllNotesVisibility()
    {
        foreach (NoteBookNote noteBookNote in notes)
        {
            bool show = false;

            // A note is shown only if its noteIndex is in NoteBook.unlockedNoteBookIndexes. A note
            // already marked isUnlocked but absent from that list is still hidden here, and
            // isUnlocked is never cleared.
            for (int i = 0; i < NoteBook.unlockedNoteBookIndexes.Count; i++)
            {
                if (noteBookNote.noteIndex == NoteBook.unlockedNoteBookIndexes[i])
                {
                    show = true;
                    noteBookNote.isUnlocked = true;
                    break;
                }
            }

            // Unlocked frequency thumbnails unlock the frequency for their thumbnail landmark on
            // every refresh.
            if (noteBookNote.isUnlocked && noteBookNote.isFrequencyThumbnail)
            {
                NoteBook.UnlockFrequency(noteBookNote.thumbNailLandmarkType);
            }
            noteBookNote.ToggleNoteGameObject(show);
        }
    }

    public void ToggleBookActivity()
    {
        // Opening is refused while the player's item manager is busy, but closing is not, since an
        // open book sets IsBusy itself.
        if (!isDisplayed && PlayerItemManager.IsBusy)
        {
            return;
        }

        SetBookActive(!isDisplayed);
    }

    /// <summary>
    /// atStart suppresses the open or close sound.
    /// </summary>
    public void SetBookActive(bool value, bool atStart = false)
    {
        isDisplayed = value;
        DoBookDisplayToggle(atStart);
    }

    public void DoBookDisplayToggle(bool atStart = false)
    {
        if (isDisplayed)
        {
            SetBookVisible(atStart);
        }
        else
        {
            SetBookHidden(atStart);
        }
    }

    public bool IsAllNotesUnlockedOfType(ChunkPointType landmarkEnum)
    {
        switch (landmarkEnum)
        {
            case ChunkPointType.Landmark_RadioTower: return IsAllNotesUnlockedInList(radarTowerNotes);
            case ChunkPointType.Landmark_Vasagatan: return IsAllNotesUnlockedInList(vasagatanNotes);
            case ChunkPointType.Landmark_Balboa: return IsAllNotesUnlockedInList(balboaNotes);
            case ChunkPointType.Landmark_CaravanIsland: return IsAllNotesUnlockedInList(caravanNotes);
            case ChunkPointType.Landmark_Tangaroa: return IsAllNotesUnlockedInList(tangaroaNotes);
            case ChunkPointType.Landmark_VarunaPoint: return IsAllNotesUnlockedInList(varunaNotes);
            case ChunkPointType.Landmark_Temperance: return IsAllNotesUnlockedInList(temperanceNotes);
        }

        // Any other landmark type reports false.
        return false;
    }

    public uint GetCurrentPageIndex()
    {
        return currentPageIndex;
    }
    
    /// <summary>
    /// Unlike FindNoteByIndex, this tolerates a missing notes array and null entries.
    /// </summary>
    public NoteBookNote GetNoteFromIndex(int noteIndex)
    {
        if (notes == null)
        {
            return null;
        }

        for (int i = 0; i < notes.Length; i++)
        {
            NoteBookNote note = notes[i];
            if (note != null)
            {
                if (note.noteIndex == noteIndex)
                {
                    return note;
                }
            }
        }

        return null;
    }

    // Private functions

    bool IsAllNotesUnlockedInList( List<NoteBookNote> noteList)
    {
        // An empty list reports true.
        for (int i = 0; i < noteList.Count; i++)
        {
            if (!noteList[i].isUnlocked)
            {
                return false;
            }
        }
        
        return true;
    }

    private void PopulateLandmarNotesListsByNoteEnum()
    {
        radarTowerNotes = new List<NoteBookNote>();
        vasagatanNotes = new List<NoteBookNote>();
        balboaNotes = new List<NoteBookNote>();
        caravanNotes = new List<NoteBookNote>();
        tangaroaNotes = new List<NoteBookNote>();
        varunaNotes = new List<NoteBookNote>();
        temperanceNotes = new List<NoteBookNote>();

        for (int i = 0; i < this.notes.Length; i++)
        {
            NoteBookNote note = notes[i];

            switch (note.landmarkType)
            {
                case ChunkPointType.Landmark_RadioTower:
                    radarTowerNotes.Add(note);
                    break;

                case ChunkPointType.Landmark_Vasagatan:
                    vasagatanNotes.Add(note);
                    break;

                case ChunkPointType.Landmark_Balboa:
                    balboaNotes.Add(note);
                    break;

                case ChunkPointType.Landmark_CaravanIsland:
                    caravanNotes.Add(note);
                    break;

                case ChunkPointType.Landmark_Tangaroa:
                    tangaroaNotes.Add(note);
                    break;

                case ChunkPointType.Landmark_VarunaPoint:
                    varunaNotes.Add(note);
                    break;

                case ChunkPointType.Landmark_Temperance:
                    temperanceNotes.Add(note);
                    break;
            }
        }
    }

    private void SetBookVisible(bool atStart)
    {
        // Opening shows the book model now and the canvas only after hideBookDelay, in
        // SetBookVisibleLate.
        noteBookRenderer.enabled = true;
   
        if (!atStart)
        {
            OpenBookSound();
        }

        UpdatePages();
        UpdateQuestItemUI();

        if (player != null)
        {
            if (player.PlayerItemManager != null)
            {
                player.PlayerItemManager.HideItemInHand();
            }

            if (player.IsLocalPlayer)
            {
                // For some reason, the world camera that was fetched couldn't render enhanced notes...?
                if (noteBookCanvas.worldCamera == null)
                {
                    noteBookCanvas.worldCamera = player.HandCamera;
                }

                // IsBusy and the Journal menu are claimed at once, not after the delay, so other
                // input is blocked through the opening animation.
                PlayerItemManager.IsBusy = true;
                CanvasHelper.ActiveMenu = MenuType.Journal;
            }

            player.Animator.SetAnimation(PlayerAnimation.Index_29_Notebook, false);
            noteBookAnimator.SetBool("Open", true);
        }

        // Cancels a pending SetBookHiddenLate, so a quick reopen is not followed by the renderer
        // turning off.
        CancelInvoke();
        Invoke(nameof(SetBookVisibleLate), hideBookDelay);
    }

    private void SetBookVisibleLate()
    {
        noteBookCanvas.gameObject.SetActiveSafe(true);

        if (player.IsLocalPlayer)
        {
            // Frees the cursor and stops mouse look so the pages can be clicked.
            Helper.SetCursorVisibleAndLockState(true, CursorLockMode.None);

            player.PlayerScript.SetMouseLookScripts(false);
            player.cameraBobAnimator.SetBool("Centered", true);

            if (lightSource != null)
            {
                lightSource.gameObject.SetActiveSafe(true);
            }
        }

        OnBookActiveChanged?.Invoke(true);
    }

    private void SetBookHidden(bool atStart = false)
    {
        // Closing hides the canvas and relocks the cursor now. The model, IsBusy and the active
        // menu are released only after hideBookDelay.
        noteBookCanvas.gameObject.SetActiveSafe(false);
        player.Animator.SetAnimation(PlayerAnimation.Trigger_ItemHitTrigger, true);
        noteBookAnimator.SetBool("Open", false);

        if (!atStart)
        {
            CloseBookSound();
        }

        if (player.IsLocalPlayer)
        {
            Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);

            player.PlayerScript.SetMouseLookScripts(true);
            player.cameraBobAnimator.SetBool("Centered", false);

            if (lightSource != null)
            {
                lightSource.gameObject.SetActiveSafe(false);
            }
        }

        // Cancels a pending SetBookVisibleLate, so the canvas is not shown again after closing.
        CancelInvoke();
        Invoke(nameof(SetBookHiddenLate), hideBookDelay);
    }

    private void SetBookHiddenLate()
    {
        noteBookRenderer.enabled = false;

        if (player.IsLocalPlayer)
        {
            PlayerItemManager.IsBusy = false;
            CanvasHelper.ActiveMenu = MenuType.None;

            // Reselects the hotbar slot to bring back the item hidden when the book opened.
            player.Inventory.hotbar.ReselectCurrentSlot();
        }

        OnBookActiveChanged?.Invoke(false);
    }

    private NoteBookPage[] GetPageFromIndex(params uint[] pageIndexes)
    {
        // Results line up with the requested indexes, with null where no page has that index.
        // Asking for 4 and 5 when only page 4 exists gives page 4 then null.
        NoteBookPage[] correctPages = new NoteBookPage[pageIndexes.Length];
        for (int i = 0; i < pageObjs.Length; i++)
        {
            NoteBookPage pageObj = pageObjs[i];
            for (int j = 0; j < pageIndexes.Length; j++)
            {
                if (pageObj.pageIndex == pageIndexes[j])
                {
                    correctPages[j] = pageObj;
                    break;
                }
            }
        }

        return correctPages;
    }

    void PlayFlipPageSound()
    {
        if (soundemitter_FlipPage != null)
        {
            soundemitter_FlipPage.Play();
        }
    }

    void OpenBookSound()
    {
        if (soundemitter_OpenBook != null)
        {
            soundemitter_OpenBook.Play();
        }
    }

    void CloseBookSound()
    {
        if (soundemitter_CloseBook != null)
        {
            soundemitter_CloseBook.Play();
        }
    }

    private void InitializeNotesAndPages()
    {
        // Hide all notes to start with
        for (int i = 0; i < notes.Length; i++)
        {
            // Only notes already marked unlocked stay active, and each of them is registered with
            // the NoteBook by its noteIndex.
            notes[i].gameObject.SetActiveSafe(notes[i].isUnlocked);

            if (notes[i].isUnlocked)
            {
                noteBook.UnlockSpecificNoteWithUniqueNoteIndex(notes[i].noteIndex, true, false);
            }
        }
    }

    private void UpdatePages()
    {
        UpdateAllNotesVisibility();

        foreach (NoteBookPage obj in pageObjs)
        {
            // Every page is deactivated here, and only the current spread is reactivated below.
            if (obj.pageIndex > highestUnlockedPageIndex && obj.HasNotesUnlockedOnPage())
            {
                highestUnlockedPageIndex = obj.pageIndex;
            }
            obj.SetPageActive(false);
        }

        // Set current pageview
        leftPage.SetPageActive(false);
        if (rightPage != null)
        {
            rightPage.SetPageActive(false);
        }
        
        if (player.IsLocalPlayer)
        {
            // Example: a highest unlocked page of 5 and a current page of 2 give a difference of
            // 3, so the right arrow shows. The left arrow shows from page 2 onward.
            bool showRightPageFlip =  highestUnlockedPageIndex - currentPageIndex >= 2;
            rightPageFlipImage.SetActiveSafe(showRightPageFlip);
            leftPageFlipImage.SetActiveSafe(currentPageIndex >= 2);
        }

        leftPage = FindNotePageByIndex((int)currentPageIndex);
        // The right page may not exist at the end of the book, so it is null-checked before use.
        rightPage = FindNotePageByIndex((int)currentPageIndex + 1);
        if (rightPage != null)
        {
            rightPage.SetPageActive(true);
        }
        leftPage.SetPageActive(true);
    }

    void UpdateQuestItemUI()
    {
        // Fetches the slots again when ContainsItems reports that the cached array has none.
        if (!questItemUIs.ContainsItems())
        {
            questItemUIs = transform.GetComponentsInChildren<NoteBook_QuestItem>(true);
        }

        if (questItemUIs == null)
        {
            return;
        }

        QuestItem[] allQuestItems = QuestItemManager.QuestItems;
        int index = 0;
        // Held quest items, those with a count above zero, fill slots in order. With 3 held and 5
        // slots, slots 0 to 2 are filled and the loop below hides slots 3 and 4. Items beyond the
        // slot count are logged and skipped.
        for (int i = 0; i < allQuestItems.Length; i++)
        {
            QuestItem questItem = allQuestItems[i];
            if (questItem != null && questItem.itemCount > 0)
            {
                if (index < questItemUIs.Length)
                {
                    NoteBook_QuestItem questItemUI = questItemUIs[index++];
                    questItemUI.gameObject.SetActiveSafe(true);
                    questItemUI.SetItem(questItem, questItemColors.GetQuestItemColorFromDestination(questItem.SOQuestItem.destinationType));
                } 
                else
                {
                    Debug.LogError("Could not show " + questItem.SOQuestItem.DisplayName + " in notebook because all QuestItemUIs are in use");
                }
            } 
        }

        for (int i = index; i < questItemUIs.Length; i++)
        {
            questItemUIs[i].gameObject.SetActiveSafe(false);
        }
    }

    /// <summary>
    /// The book cannot be toggled while chat is selected, in third person, carrying anything, being
    /// carried, sleeping, attached or dead.
    /// </summary>
    bool CanUseNoteBook()
    {
        if ( ChatTextFieldController.IsChatWindowSelected)
            return false;
        
        if (player != null && player.currentModel.thirdPersonSettings.ThirdPersonModel)
        {
            return false;
        }
        if (player.CarryingComponent.IsCarrying)
        {
            return false;
        }
        if (player.RessurectComponent.BeingCarried || player.RessurectComponent.IsCarrying)
        {
            return false;
        }
        if (player.BedComponent.Sleeping)
        {
            return false;
        }
        if (player.PlayerNetworkManager.IsAttached)
        {
            return false;
        }
        if (player.PlayerScript.IsDead)
        {
            return false;
        }
        return true;
    }

    void SendBookActiveMessage()
    {
        // Carries the new isDisplayed value together with the journal's ObjectIndex and the
        // sender's Steam ID.
        Message_NoteBook_SetBookVisibleState message = new Message_NoteBook_SetBookVisibleState(Messages.NoteBook_SetBookVisibleState, network.NetworkIDManager, noteBook.ObjectIndex, isDisplayed, player.steamID.m_SteamID);

        // The host sends to all other players and a client sends only to the host, in both cases
        // reliably on the game channel.
        if (Raft_Network.IsHost)
        {
            network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    void SendFlipPageMessage()
    {
        // Carries the journal's ObjectIndex, the current page as an int and the sender's Steam ID,
        // routed the same way as the visibility message.
        Message_NoteBook_ChangePage message = new Message_NoteBook_ChangePage(Messages.NoteBook_FlipPage, network.NetworkIDManager, noteBook.ObjectIndex, (int)currentPageIndex, player.steamID.m_SteamID);

        if (Raft_Network.IsHost)
        {
            network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }
}
