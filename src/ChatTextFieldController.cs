/*
 * Runs the chat window's keyboard input and message list for the local player. Update polls keys
 * only after OnWorldRecieved has set localPlayer. The Chat button either opens typing or submits
 * the text to ChatManager.SendChatMessage, and the PreviousChatMessageID buttons step through
 * stored earlier commands. ChatManager calls back into HandleChatMessageAsCheat,
 * HandleChatMessageAsTerminalCommando and AddUITextMessage. AddUITextMessage draws pooled
 * ChatMessagePanel rows, trims them to chatMessageLimit and scrolls. Join and leave lines come
 * from Raft_Network events that are subscribed once the world is received.
 */
using Steamworks;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ChatTextFieldController : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by all instances and readable without a reference;
    /// ActivateChatTyping sets it true and DisableChatTyping sets it false.
    /// </summary>
    private static bool isChatWindowSelected;
    public static bool IsChatWindowSelected
    {
        get => isChatWindowSelected;
        set => isChatWindowSelected = value;
    }

    public ChatManager chatManager;
    public Scrollbar scrollBarChatContentBar;
    public Transform chatMessagePoolParent;
    public ChatVisibilityController chatVisiblityController;
    public InputField chatInputField;
    public VerticalLayoutGroup chatLayoutGroup;
    [SerializeField]
    private RectTransform chatMessageParent;
    [SerializeField]
    private int currentPrevMessageIndex = 0;
    [Range(0, 1)]
    private float currentScrollValue = 0;

    [SerializeField]
    private bool autoScrollChatToBottomOnMessage = true;
    [Range(0, 200), SerializeField]
    private int chatMessageLimit = 10;
    [SerializeField]
    private List<string> previousMessages = new List<string>();
    [SerializeField]
    private string commandDelimeter = "/";
    [SerializeField]
    private string terminalCommandDelimeter = "#";

    [SerializeField]
    private ObjectPool chatMessagePool = new ObjectPool();
    [SerializeField]
    private Color adminHost = Color.white;
    [SerializeField]
    private Color adminClient = Color.white;
    [SerializeField]
    private Color normalHost = Color.white;
    [SerializeField]
    private Color normalClient = Color.white;

    private List<RectTransform> chatMessageList = new List<RectTransform>();
    /// <summary>
    /// After each sent message, previousMessages is cut down to this many newest entries.
    /// </summary>
    private int storedMessageLimitCount = 5;
    private Network_Player localPlayer;
    private Raft_Network network;
    private GameManager gameManager;
    CanvasHelper canvas;

    void Awake()
    {
        ComponentManager<ChatTextFieldController>.Value = this;
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added to an event does nothing, so this is fine even
        // if OnWorldRecieved never ran.
        Raft_Network.OnWorldReceived -= this.OnWorldRecieved;
        Raft_Network.OnDisconnectEvent -= this.CreatePlayerLeaveText;
        Raft_Network.OnPlayerInitialized -= this.CreatePlayerJoinText;
    }

    void Start()
    {
        if(chatInputField == null)
            chatInputField = transform.Find("InputField").GetComponent<InputField>();
        chatManager = GetComponent<ChatManager>();
        chatVisiblityController = GetComponent<ChatVisibilityController>();
        network = ComponentManager<Raft_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;

        Raft_Network.OnWorldReceived += OnWorldRecieved;

        chatMessagePool.Initialize();
    }

    void Update()
    {
        // No input is handled until OnWorldRecieved has found the local player.
        if(localPlayer == null)
            return;

        HandleInput();
    }

    void HandleInput()
    {
        bool inputIsAllowed = true;

        // A dead player may always open chat. While attached, sleeping or carrying, only an open
        // menu blocks it; otherwise a busy PlayerItemManager blocks it too.
        if (localPlayer.PlayerScript.IsDead)
            inputIsAllowed = true;
        else if (localPlayer.PlayerNetworkManager.IsAttached || localPlayer.BedComponent.Sleeping || localPlayer.RessurectComponent.IsCarrying)
            inputIsAllowed = CanvasHelper.ActiveMenu == MenuType.None;
        else
            inputIsAllowed = !PlayerItemManager.IsBusy && CanvasHelper.ActiveMenu == MenuType.None;

        if (GeneralSettingsBox.ChatVisible)
        {
            if (IsChatWindowSelected)
            {
                // Example with three stored commands: the first press sets the index to 1 and
                // shows the newest. A fourth press fails 3 >= 4 and clamps the index back to 3
                // without changing the text.
                if (MyInput.GetButtonDown("PreviousChatMessageIDUp"))
                {
                    currentPrevMessageIndex++;

                    if (previousMessages.Count >= currentPrevMessageIndex)
                    {
                        if (previousMessages[previousMessages.Count - currentPrevMessageIndex] != string.Empty)
                            chatInputField.text = previousMessages[previousMessages.Count - currentPrevMessageIndex];
                    }
                    else
                    {
                        currentPrevMessageIndex = previousMessages.Count;
                    }
                }
                else if (MyInput.GetButtonDown("PreviousChatMessageIDDown"))
                {
                    // Stepping down past the newest entry resets the index to 0 and leaves the
                    // current text in place.
                    currentPrevMessageIndex--;
                    if (previousMessages.Count >= currentPrevMessageIndex && currentPrevMessageIndex > 0)
                    {
                        if (previousMessages[previousMessages.Count - currentPrevMessageIndex] != string.Empty)
                            chatInputField.text = previousMessages[previousMessages.Count - currentPrevMessageIndex];
                    }
                    else
                    {
                        currentPrevMessageIndex = 0;
                    }
                }
                else if (Input.GetKey(KeyCode.PageUp))
                    ScrollChatUpwards();
                else if (Input.GetKey(KeyCode.PageDown))
                    ScrollChatDownwards();
            }

            // Pressing Chat submits when the field already has focus; otherwise it opens typing
            // only if inputIsAllowed.
            if (MyInput.GetButtonDown("Chat"))
            {
                if (IsChatWindowSelected)
                {
                    chatVisiblityController.ResetAutoHideTimer();
                    PreHandleChatMessage(GetInputFieldsText());
                }
                else if (inputIsAllowed)
                {
                    chatVisiblityController.ResetAutoHideTimer();
                    ActivateChatTyping();
                }
            }
            else if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.KeypadEnter))
                OnChatInputfieldDeselect();
        }
    }

    public void OnChatInputfieldDeselect()
    {
        if(IsChatWindowSelected)
            DisableChatTyping();
    }

    /// <summary>
    /// Returns true for any text that starts with commandDelimeter, even when the sender may not
    /// use cheats, so ChatManager won't show it. The cheat runs only for allowed users and is
    /// stored for recall when the sender is the local player. Empty text is not a command, but it
    /// still restarts the auto-hide countdown.
    /// </summary>
    public bool HandleChatMessageAsCheat(string p_message, CSteamID p_steamID)
    {
        bool hasCheatMessage = CheckIfStringIsACommand(p_message);
        if (hasCheatMessage || p_message == string.Empty)
        {
            if (Cheat.AllowCheatsForUser(p_steamID) && p_message != string.Empty)
            {
                currentPrevMessageIndex = 0;
                if (localPlayer.steamID == p_steamID)
                {
                    StoreMessageToPreviousMessages(p_message);
                }

                Cheat.HandleCheatCode(p_message, commandDelimeter, p_steamID);
            }
            chatVisiblityController.StartChatActivityCoroutine1();
        }
        return hasCheatMessage;
    }

    /// <summary>
    /// Text that starts with terminalCommandDelimeter goes to Cheat.HandleTerminalCommand with the
    /// sender's ID; returning true keeps ChatManager from showing it.
    /// </summary>
    public bool HandleChatMessageAsTerminalCommando(string p_message, CSteamID p_steamID)
    {
        bool hasCommando = CheckIfStringIsTerminalCommand(p_message);
        if(hasCommando)
        {
            Cheat.HandleTerminalCommand(p_message, terminalCommandDelimeter, p_steamID);
        }
        return hasCommando;
    }

    /// <summary>
    /// The username, colour and avatar are filled only when GetPlayerFromID knows the sender;
    /// otherwise those fields of the pooled panel are left as they were.
    /// </summary>
    public void AddUITextMessage(string p_ChatMessage, CSteamID p_steamID)
    {
        GameObject go = CreateChatMessagePanel();
        ChatMessagePanel chatPanel = go.GetComponent<ChatMessagePanel>();
        SetChatMessagePanelsUsername(chatPanel.usernameText, p_steamID);
        SetChatMessagePanelsText(chatPanel, p_ChatMessage);
        SetChatMessagePanelsImage(chatPanel.uiImage, p_steamID);
        chatMessageList.Add(go.GetComponent<RectTransform>());
        CheckMessageLimit();
        ScrollContentToBottom();
    }

    public void CreateLocalChatMessage(string message)
    {
        if(localPlayer == null)
        {
            Debug.Log("Can't write local chat message because localplayer reference is null");
            return;
        }

        AddUITextMessage(message, localPlayer.steamID);
        chatVisiblityController.UpdateChatVisiblity();
    }

    public void CreatePlayerJoinText(Network_Player p_player)
    {
        // A zero Steam ID is ignored, and the local player's own join is not announced.
        if (p_player.steamID.m_SteamID == 0)
            return;

        if (p_player != network.GetLocalPlayer())
        {
            string k_message = string.Empty;
            k_message = Helper.GetTerm("Game/PlayerJoined", false);
            AddUITextMessage(k_message, p_player.steamID);
            chatVisiblityController.UpdateChatVisiblity();
        }
    }

    public void CreatePlayerLeaveText(CSteamID steamID, DisconnectReason reason)
    {
        // A leave line is added only while GetPlayerFromID still finds the player; an unknown ID
        // adds nothing.
        if (network.GetPlayerFromID(steamID) != null)
        {
            string k_message = string.Empty;
            k_message = Helper.GetTerm("Game/PlayerDisconnected", false);
            AddUITextMessage(k_message, steamID);
            chatVisiblityController.UpdateChatVisiblity();
        }
    }

    public void DisableChatTyping()
    {
        if (localPlayer != null)
        {
            // Item use and movement are given back only when the bed, an attachment, carrying or
            // the flight camera don't still hold them.
            if(!localPlayer.BedComponent.Sleeping && !localPlayer.PlayerNetworkManager.IsAttached)
            {
                if (!localPlayer.CarryingComponent.IsCarrying)
                    PlayerItemManager.IsBusy = false;
                if (!localPlayer.flightCamera.enabled)
                    localPlayer.PersonController.IsMovementFree = true;
            }
        }
        // These steps run even without a local player, so the field always closes and the
        // auto-hide countdown restarts.
        IsChatWindowSelected = false;
        SetChatFieldVisible(false);
        chatInputField.DeactivateInputField();
        chatVisiblityController.StartChatActivityCoroutine1();
    }

    #region Private Methods

    private void OnWorldRecieved()
    {
        Cheat.Initialize();
        this.localPlayer = ComponentManager<Network_Player>.Value;

        // Subscribed here rather than in Start, so join and leave lines appear only once the world
        // and local player exist.
        Raft_Network.OnDisconnectEvent += CreatePlayerLeaveText;
        Raft_Network.OnPlayerInitialized += CreatePlayerJoinText;
    }

    private bool CheckIfStringIsACommand(string p_string)
    {
        if (p_string == string.Empty)
            return false;

        if (p_string.StartsWith(commandDelimeter))
        {
            return true;
        }
        return false;
    }

    private bool CheckIfStringIsTerminalCommand(string p_string)
    {
        if (p_string == string.Empty)
            return false;

        if (p_string.StartsWith(terminalCommandDelimeter))
        {
            return true;
        }
        return false;
    }

    private void SetChatFieldVisible(bool value)
    {
        // Looks CanvasHelper up again if it wasn't registered when Start ran; without it, nothing
        // opens or closes.
        if (canvas == null)
            canvas = ComponentManager<CanvasHelper>.Value;

        if (canvas != null)
        {
            if (value)
                canvas.OpenMenu(MenuType.ChatField, true);
            else
                canvas.CloseMenu(MenuType.ChatField);
        }
    }

    private void ScrollChatUpwards()
    {
        // Holding PageUp moves the scrollbar one full length per second, clamped at 1; PageDown
        // does the same down to 0.
        currentScrollValue += Time.deltaTime;
        if (currentScrollValue > 1)
            currentScrollValue = 1;
        SetScrollbarScroll(currentScrollValue);
    }

    private void ScrollChatDownwards()
    {
        currentScrollValue -= Time.deltaTime;
        if (currentScrollValue < 0)
            currentScrollValue = 0;
        SetScrollbarScroll(currentScrollValue);
    }

    private GameObject CreateChatMessagePanel()
    {
        // SetParent keeps the world scale by default, so the local scale is reset to one after
        // reparenting.
        GameObject go = chatMessagePool.GetObject(true);
        go.transform.SetParent(chatMessageParent);
        go.transform.localScale = Vector3.one;
        return go;
    }

    private void SetChatMessagePanelsUsername(Text userNameText, CSteamID p_steamID)
    {
        Network_Player network_Player = this.network.GetPlayerFromID(p_steamID);
        if (network_Player != null)
        {
            string userName = network_Player.characterSettings.Name;
            userNameText.text = userName;
            userNameText.color = this.GetPlayerTextColor(p_steamID);
        }
    }

    private Color GetPlayerTextColor(CSteamID p_steamID)
    {
        if (Cheat.IsUserDev(p_steamID))
        {
            if (this.network.HostID == p_steamID)
            {
                return this.adminHost;
            }
            return this.adminClient;
        }
        else if (this.network.HostID == p_steamID)
        {
            return this.normalHost;
        }
        return this.normalClient;
    }

    private string GetProperColorCode(CSteamID p_steamID)
    {
        string result2 = string.Empty;
        if (Cheat.IsUserDev(p_steamID))
        {
            if (this.network.HostID == p_steamID)
            {
                result2 = "<color=#00ff00ff>";
            }
            else
            {
                result2 = "<color=#ff0000ff>";
            }
        }
        else if (this.network.HostID == p_steamID)
        {
            result2 = "<color=#008000ff>";
        }
        else
        {
            result2 = "<color=#800000ff>";
        }
        return result2;
    }

    private void SetChatMessagePanelsText(ChatMessagePanel p_panel, string p_newText)
    {
        p_panel.SetText(p_newText);
    }

    private void SetChatMessagePanelsImage(Image p_chatPanelImage, CSteamID p_steamID)
    {
        Network_Player network_Player = this.network.GetPlayerFromID(p_steamID);
        if (network_Player != null)
        {
            p_chatPanelImage.sprite = network_Player.GetSmallSteamProfile();
        }
    }

    private string GetInputFieldsText()
    {
        return this.chatInputField.text;
    }

    private void ScrollContentToBottom()
    {
        // The layout is rebuilt first so the new row's size is counted before the scrollbar moves.
        LayoutRebuilder.ForceRebuildLayoutImmediate(chatMessageParent);
        if (autoScrollChatToBottomOnMessage)
        {
            scrollBarChatContentBar.value = 0;
            currentScrollValue = 0;
        }
    }

    private void SetScrollbarScroll(float p_value)
    {
        scrollBarChatContentBar.value = p_value;
    }

    private void CheckMessageLimit()
    {
        if (chatMessageList.Count > chatMessageLimit)
        {
            RemoveExcessiveMessages();
        }
    }

    private void RemoveExcessiveMessages()
    {
        // Removes from the front. With 11 rows and a limit of 10, i runs only once (i = 10) and
        // removes index 0, the oldest. Removed rows go back under chatMessagePoolParent and are
        // deactivated, not destroyed.
        for (int i = chatMessageList.Count - 1; i >= chatMessageLimit; i--)
        {
            chatMessageList[i - chatMessageLimit].gameObject.transform.SetParent(chatMessagePoolParent);
            chatMessageList[i - chatMessageLimit].gameObject.SetActive(false);
            chatMessageList.RemoveAt(i - chatMessageLimit);
        }
    }

    private void StoreMessageToPreviousMessages(string message)
    {
        if (previousMessages.Count == 0)
        {
            previousMessages.Add(message);
            return;
        }
        if (previousMessages[previousMessages.Count - 1] != message)
        {
            previousMessages.Add(message);
        }
    }

    private void ClearPreviousMessagesStorage()
    {
        // Keeps the newest storedMessageLimitCount entries. With 7 entries and a limit of 5, i = 6
        // removes index 1 and then i = 5 removes index 0.
        for (int i = previousMessages.Count - 1; i >= storedMessageLimitCount; i--)
        {
            previousMessages.RemoveAt(i - storedMessageLimitCount);
        }
    }

    /// <summary>
    /// Shows the chat, focuses the field, and blocks item use and movement until DisableChatTyping
    /// releases them.
    /// </summary>
    void ActivateChatTyping()
    {
        chatVisiblityController.SetChatVisible(true);
        SetChatFieldVisible(true);
        chatInputField.ActivateInputField();
        PlayerItemManager.IsBusy = true;
        ChatTextFieldController.IsChatWindowSelected = true;
        if(localPlayer != null)
            localPlayer.PersonController.IsMovementFree = false;
    }

    private void HandleOnSendMessageInputField()
    {
        chatInputField.text = string.Empty;
        DisableChatTyping();
    }

    private void PreHandleChatMessage(string p_message)
    {
        // Empty text sends nothing, but the field is still cleared and closed.
        if (p_message != string.Empty)
        {
            currentPrevMessageIndex = 0;
            chatManager.SendChatMessage(p_message, localPlayer.steamID);
            ClearPreviousMessagesStorage();
        }
        HandleOnSendMessageInputField();
    }

    #endregion
}
