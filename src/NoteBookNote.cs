/*
 * One note entry in the notebook UI, with its index, landmark and unlock flag. It can also have a
 * play/stop button for a voice line, shown while the pointer hovers or while that line plays. All
 * notes share one static NoteBook reference fetched in Awake, so the NoteBook must already be
 * registered by then. The note plays and stops lines through the NoteBook and listens to its
 * Dialogue's cancel event to reset the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoteBookNote : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public ChunkPointType landmarkType;
    public int noteIndex;
    public bool isUnlocked;
    public bool isFrequencyThumbnail;
    public ChunkPointType thumbNailLandmarkType;

    // Voice fields
    [SerializeField]
    SO_VoiceActor voiceActor;
    [SerializeField]
    SO_VoiceData voiceData;
    public Image playButtonImage;
    [SerializeField]
    Sprite playSprite;
    [SerializeField]
    Sprite stopSprite;

    bool pointerIsHovering;

    static NoteBook notebook;

    public bool IsUsingPlayVoiceSystem
    {
        get
        {
            // Needs both the button image and the voice data; otherwise the cancel subscription
            // and button visibility changes are skipped.
            return playButtonImage != null && voiceData != null;
        }
    }

    public void FixName()
    {
        // Keeps the last underscore-separated part of the name as a version. For example, "X_v2"
        // with index 5 and Landmark_RadioTower becomes
        // "NoteBookNote_Index5_Landmark_RadioTower_v2". A name without underscores leaves a
        // trailing underscore.
        string[] nameParts = transform.name.Split('_');
        string versionString = string.Empty;
        if (nameParts.Length >= 2)
        {
            versionString = nameParts[nameParts.Length - 1];
        }

        transform.name = "NoteBookNote_Index" + noteIndex + "_" + landmarkType.ToString() + "_" + versionString;
    }

    void Awake()
    {
        if (notebook == null)
        {
            notebook = ComponentManager<NoteBook>.Value;
        }

        if (IsUsingPlayVoiceSystem)
        {
            notebook.dialogue.OnVoiceDataCancelled += OnVoiceDataCancelled;
        }

        SetPlayButtonState(false);
    }

    private void OnDestroy()
    {
        // Each level is checked because the notebook or its dialogue may already be gone.
        if (notebook != null)
        {
            if (notebook.dialogue != null)
            {
                if (IsUsingPlayVoiceSystem)
                {
                    notebook.dialogue.OnVoiceDataCancelled -= OnVoiceDataCancelled;
                }
            }
        }
    }

    public void Button_PlayAndStop()
    {
        // Toggle: pressing while this note's own line plays stops it and restores the play sprite.
        if (notebook.IsPlayingVoiceData(voiceData))
        {
            notebook.StopDialogue();
            SetPlayAndStopSpriteState(true);
        }
        else
        {
            // Does nothing while any 3D dialogue is playing.
            if (!Dialogue.IsPlaying3DDialogue())
            {
                notebook.PlayDialogue(voiceActor, voiceData);
                SetPlayAndStopSpriteState(false);
            }
        }
    }

    void OnVoiceDataCancelled(SO_VoiceData.Instance_VoiceData instance)
    {
        // Fires for every cancelled line, so only this note's voice data resets the button, which
        // stays visible while hovered.
        if(instance != null)
        {
            if (instance.voiceData == voiceData)
            {
                if (!pointerIsHovering)
                {
                    playButtonImage.gameObject.SetActiveSafe(false);
                }

                SetPlayAndStopSpriteState(true);
            }
        }
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        pointerIsHovering = true;

        SetPlayButtonState(true);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        pointerIsHovering = false;

        // Keeps the button visible while this note's line is still playing.
        if (!notebook.IsPlayingVoiceData(voiceData))
        {
            SetPlayButtonState(false);
        }
    }

    public void SetPlayButtonState(bool state)
    {
        if (IsUsingPlayVoiceSystem)
        {
            bool isPlayingVoiceData = notebook.IsPlayingVoiceData(voiceData);

            // While the line plays, visibility is left alone and the stop sprite is shown;
            // otherwise visibility follows state with the play sprite.
            if(!isPlayingVoiceData)
            {
                playButtonImage.gameObject.SetActiveSafe(state);
            }
            
            SetPlayAndStopSpriteState(!isPlayingVoiceData);
        }
    }

    public void ToggleNoteGameObject(bool value)
    {
        gameObject.SetActiveSafe(value);
    }

    void SetPlayAndStopSpriteState(bool showPlaySprite)
    {
        playButtonImage.sprite = showPlaySprite ? playSprite : stopSprite;
    }
}
