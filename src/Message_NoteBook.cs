/*
 * Defines the notebook messages, all addressed through a behaviour plus a network ID object index.
 * They carry a whole-notebook snapshot, one note's unlock state, or a player's page flip or book
 * visibility. The last two are tagged with that player's Steam ID.
 */
using UnityEngine;

[System.Serializable]
public class Message_NoteBook_Create : Message_NetworkBehaviour_ID
{

    [SerializeField]
    private RGD_NoteBook rgd_noteBook;

    public Message_NoteBook_Create(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, NoteBook p_noteBook) : base(type, behaviour, networkID_ObjectIndex)
    {
        rgd_noteBook = new RGD_NoteBook(p_noteBook);
    }

    /// <summary>
    /// Applies the carried data to whichever NoteBook is registered in ComponentManager on the
    /// receiving side, not to the behaviour the message was addressed to.
    /// </summary>
    public void RestoreNoteBook()
    {
        NoteBook noteBook = ComponentManager<NoteBook>.Value;
        rgd_noteBook.RestoreNoteBook(noteBook);
    }
}

[System.Serializable]
public class Message_NoteBook_SetNoteState : Message_NetworkBehaviour_ID
{

    public int noteIndex;
    public bool isUnlocked, showNotification;

    /// <summary>
    /// The receiving NoteBook adds the note index when isUnlocked is true and removes it when
    /// false.
    /// </summary>
    public Message_NoteBook_SetNoteState(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int p_noteIndex, bool p_isUnlocked, bool showNotification) : base(type, behaviour, networkID_ObjectIndex)
    {
        noteIndex = p_noteIndex;
        isUnlocked = p_isUnlocked;
        this.showNotification = showNotification;
    }
}

[System.Serializable]
public class Message_NoteBook_ChangePage : Message_NetworkBehaviour_ID_SteamID
{

    public int pageIndex;
    
    public Message_NoteBook_ChangePage(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int p_pageIndex, ulong p_steamID) : base(type, behaviour, networkID_ObjectIndex, p_steamID)
    {
        pageIndex = p_pageIndex;
    }

}

[System.Serializable]
public class Message_NoteBook_SetBookVisibleState : Message_NetworkBehaviour_ID_SteamID
{

    public bool setEnabled;

    public Message_NoteBook_SetBookVisibleState(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, bool p_setEnabled, ulong p_steamID) : base(type, behaviour, networkID_ObjectIndex, p_steamID)
    {
        setEnabled = p_setEnabled;
    }

}
