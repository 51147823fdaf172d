/*
 * Each frame shows the subtitle chosen by Dialogue.GetLocalPlayersPrioritizedDialogue, or hides
 * the panel when nothing is chosen. The static IsShowingDialogue mirrors whether the panel is on.
 * While a subtitle shows, the NoteBookStop key prompt appears only for voice data marked as
 * cancellable.
 */
using UnityEngine;
using TMPro;

public class Dialogue_UI : MonoBehaviour
{
    public static bool IsShowingDialogue;
    
    [SerializeField] private TextMeshProUGUI subtitleText;
    [SerializeField] private DisplayText displayText;
    [SerializeField] private GameObject backgroundImage;

    private void Awake()
    {
        // Replaces the serialized subtitleText with the first TextMeshProUGUI among the children,
        // inactive ones included.
        subtitleText = GetComponentInChildren<TextMeshProUGUI>(true);
    }

    private void Update()
    {
        UpdateSubtitles();
    }

    private void UpdateSubtitles()
    {
        if (Dialogue.ActiveTrackedDialogues.Count > 0)
        {
            SO_VoiceData.Instance_VoiceData instance = Dialogue.GetLocalPlayersPrioritizedDialogue();
            if (instance != null)
            {
                SetDialogueText(instance);
                SetUIEnable(true);
            }
            else
            {
                SetUIEnable(false);
            }
        }
        else
        {
            SetUIEnable(false);
        }
    }

    private void SetUIEnable(bool value)
    {
        IsShowingDialogue = value;
        backgroundImage.SetActiveSafe(value);
        
        if (!value)
        {
            displayText.Hide();
        }
    }

    private void SetDialogueText(SO_VoiceData.Instance_VoiceData voiceDataInstance)
    {
        subtitleText.text = voiceDataInstance.GetCurrentSubtitleText();
        if (voiceDataInstance.voiceData.canBeCanceled)
        {
            displayText.Show(string.Empty, MyInput.Keybinds["NoteBookStop"].MainKey, 0);
        }
        else
        {
            displayText.Hide();
        }
    }
}
