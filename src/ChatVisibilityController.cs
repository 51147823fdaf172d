/*
 * Shows or hides the chat canvas, and can hide it again after a quiet period. Each
 * OnRecieveChatMessage shows the chat and restarts the CheckChatActivity countdown. When the
 * countdown ends, autoHideChat hides the chat unless the input field has focus.
 */
using UnityEngine;

public class ChatVisibilityController : MonoBehaviour
{
    public CanvasGroup chatCanvas;
    [SerializeField]
    private bool isChatVisible;
    [SerializeField]
    private bool autoHideChat;
    [SerializeField]
    private float chatAutoHideDelay = 5;
    private float latestRecievedMessageTimestamp;

    private Coroutine chatActivity;

    private ChatTextFieldController chatTextFieldController;

    private void OnEnable()
    {
        ChatManager.OnRecieveChatMessage += UpdateChatVisiblity;
    }

    private void OnDisable()
    {
        ChatManager.OnRecieveChatMessage -= UpdateChatVisiblity;
    }

    void Awake()
    {
        chatCanvas = GetComponent<CanvasGroup>();
    }

    void Start()
    {
        chatTextFieldController = ComponentManager<ChatTextFieldController>.Value;
    }

    public void UpdateChatVisiblity()
    {
        latestRecievedMessageTimestamp = Time.time;
        if (GeneralSettingsBox.ChatVisible)
        {
            SetChatVisible(true);
            StartChatActivityCoroutine1();
        }
    }

    public void SetChatVisible(bool p_value)
    {
        isChatVisible = p_value;
        ShowChat(isChatVisible);
    }

    void ShowChat(bool value)
    {
        chatCanvas.blocksRaycasts = value;
        // Hiding makes the canvas transparent, unclickable and non-interactable while the
        // GameObject stays active, so the coroutines keep running.
        chatCanvas.alpha = value ? 1 : 0;
        chatCanvas.interactable = value;
    }

    public void StartChatActivityCoroutine1()
    {
        // Stopping the old countdown first makes each call restart the full delay instead of
        // stacking countdowns.
        if(chatActivity != null)
            StopCoroutine(chatActivity);
        chatActivity = StartCoroutine(CheckChatActivity());
    }

    System.Collections.IEnumerator CheckChatActivity()
    {
        float timer = 0;
        while(timer < chatAutoHideDelay)
        {
            timer += Time.deltaTime;

            // Turning chat off in the settings ends the wait at once and goes straight to the hide
            // check.
            if(!GeneralSettingsBox.ChatVisible)
                break;

            yield return null;
        }

        CheckAutoHideChat();
    }

    void CheckAutoHideChat()
    {
        if (autoHideChat && !chatTextFieldController.chatInputField.isFocused)
        {
            SetChatVisible(false);
        }
    }

    public void ResetAutoHideTimer()
    {
        latestRecievedMessageTimestamp = Time.time;
    }
}
