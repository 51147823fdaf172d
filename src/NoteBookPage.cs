/*
 * Groups the notes found under one journal page and caches them on first use. The page title is
 * shown only when at least one of those notes is unlocked, and the number label shows pageIndex
 * plus one.
 */
using TMPro;
using UnityEngine;

public class NoteBookPage : MonoBehaviour
{
    public uint pageIndex;
    [SerializeField]
    string pageTitleString = string.Empty;
    [SerializeField]
    TextMeshProUGUI pageTitle;
    [SerializeField]
    TextMeshProUGUI pageNumber;

    private NoteBookNote[] notes;

    void Start()
    {
        FixPageTitle();
        FixPageNumber();
    }

    public void FindNotes()
    {
        // Inactive children are included because locked notes are kept hidden.
        notes = GetComponentsInChildren<NoteBookNote>(true);
    }

    public virtual void SetPageActive(bool value)
    {
        if (notes == null)
        {
            FindNotes();
        }

        gameObject.SetActiveSafe(value);
        
        if (value)
        {
            // The title stays hidden on a page with no unlocked notes, even while the page itself
            // is shown.
            pageTitle.gameObject.SetActiveSafe(HasNotesUnlockedOnPage());
        }
    }

    public bool HasNotesUnlockedOnPage()
    {
        if ( notes == null )
        {
            FindNotes();    
        }

        for (int i = 0; i < notes.Length; i++)
        {
            if (notes[i].isUnlocked)
            {
                return true;
            }
        }
        return false;
    }

    public NoteBookNote[] GetNotes()
    {
        // Also refetches when the cached array is empty, not only when it is null.
        if (notes == null || notes.Length == 0)
        {
            FindNotes();
        }
        return notes;
    }

    public NoteBookNote GetNoteFromNoteIndex(int noteIndex)
    {
        if (notes == null)
        {
            FindNotes();
        }
        foreach (var note in notes)
        {
            if (note.noteIndex == noteIndex)
            {
                return note;
            }
        }
        return null;
    }

    public void SetNoteLockState(int p_noteIndex, bool value)
    {
        if (notes == null)
        {
            FindNotes();
        }
        // p_noteIndex is a position in the cached array, not a note's noteIndex.
        if (notes[p_noteIndex] == null)
        {
            Debug.Log($"note {p_noteIndex} at page {pageIndex}doesnt exist");
            return;
        }
        notes[p_noteIndex].isUnlocked = value;
    }

    void FixPageTitle()
    {
        if (pageTitle != null)
        {
            pageTitle.text = pageTitleString;
        }
    }

    void FixPageNumber()
    {
        if (pageNumber != null)
        {
            pageNumber.text = (pageIndex + 1).ToString();
        }
    }

    void FixName()
    {
        // Even page indexes are tagged L and odd ones R, so pageIndex 3 with title "Log" gives
        // "NoteBookPageR_Log_PageIndex 3".
        name = $"NoteBookPage{(pageIndex % 2 == 0 ? "L" : "R")}_{pageTitleString}_PageIndex {pageIndex}";
        FixPageTitle();
        FixPageNumber();
    }

}
