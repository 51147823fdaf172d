/*
 * Carries in-game chat over the Steam P2P network and routes every line to the chat UI. When the
 * host sends a line, it shows the line locally and broadcasts it to the other players; a client
 * only sends its line to the host. Deserialize takes incoming lines after IsValidChatSender checks
 * who sent them. Each accepted line goes through HandleChatMessageInput. There
 * ChatTextFieldController can treat it as a cheat or a terminal command, and otherwise shows it as
 * text; the static OnRecieveChatMessage event is raised either way.
 */
using Steamworks;
using System;
using UnityEngine;

public class ChatManager : MonoBehaviour_Network
{
    public delegate void OnRecieveChatMessageAction();
    /// <summary>
    /// Raised after every handled line, even one consumed as a command; ChatVisibilityController
    /// subscribes to show the chat.
    /// </summary>
    public static event OnRecieveChatMessageAction OnRecieveChatMessage;

    [HideInInspector]
    public Raft_Network network;
    public ChatTextFieldController chatFieldController;

    //--UNITY EVENTS-----------------------------------------------------------------------
    void Awake()
    {
        // Set in Awake so the static debug helpers and other components can reach this instance
        // through ComponentManager.
        ComponentManager<ChatManager>.Value = this;
    }

    // Use this for initialization
    void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        chatFieldController = GetComponent<ChatTextFieldController>();

        if (Raft_Network.IsHost )
            if(GameManager.IsInNewGame)
            {
                NetworkUpdateManager.SetIndexForBehaviour(this);
                NetworkUpdateManager.AddBehaviour(this);
            }
    }

    public override RGD Serialize_Save()
    {
        return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_ChatManager, this);
    }

    public override void Serialize_Create()
    {
        AddMessage(new Message_NetworkBehaviour(Messages.Create_Chat_Manager, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Ingame_Chat_Message:
                Message_IngameChat chatMessage = msg as Message_IngameChat;
                // A failed sender check returns false, and the text is neither shown nor run as a
                // command.
                if (!IsValidChatSender(chatMessage.SteamID, remoteID))
                    return false;
                HandleChatMessageInput(chatMessage.messageText, chatMessage.SteamID);
                return true;

            default:
                return base.Deserialize(msg, remoteID);
        }
    }

    private bool IsValidChatSender(CSteamID writerID, CSteamID remoteID)
    {
        // A line that arrives straight from its writer always passes, which is how the host
        // accepts a client's own message.
        if (writerID == remoteID)
            return true;

        // Messages written by other players only reach clients when relayed by the host.
        return !Raft_Network.IsHost && network != null && remoteID == network.HostID;
    }

    /// <summary>
    /// Sends the text as if the local player had typed it, so on a client it goes to the host
    /// instead of being shown directly.
    /// </summary>
    public static void SendDebugChatMessage(string message)
    {
        ChatManager chatManager = null;
        Network_Player localPlayer = null;

        if (chatManager == null)
            chatManager = ComponentManager<ChatManager>.Value;
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        chatManager.SendChatMessage(message, localPlayer.steamID);
    }

    /// <summary>
    /// Handles the text only on this machine, as the local player; nothing is sent, but commands in
    /// it still run.
    /// </summary>
    public static void LocalDebugChatMessage(string message)
    {
        ChatManager chatManager = null;
        Network_Player localPlayer = null;

        if (chatManager == null)
            chatManager = ComponentManager<ChatManager>.Value;
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        chatManager.HandleChatMessageInput(message, localPlayer.steamID);
    }

    public void SendChatMessage(string p_message, CSteamID p_steamID)
    {
        if (network == null)
            return;

        Message_IngameChat message = new Message_IngameChat(Messages.Ingame_Chat_Message, this, p_steamID, p_message);
        // The host handles its own copy first; Target.Other then keeps the broadcast from reaching
        // it a second time.
        if (Raft_Network.IsHost)
        {
            HandleChatMessageInput(p_message, p_steamID);
            network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
            network.SendP2P(network.HostID, message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    public void HandleChatMessageInput(string text, CSteamID textWriterSteamID)
    {
        // Both checks run on every line. For example, "/give" starts with the command delimiter,
        // so it is not shown as chat, yet the event below still fires.
        bool cheat = chatFieldController.HandleChatMessageAsCheat(text, textWriterSteamID);
        bool terminalCommand = chatFieldController.HandleChatMessageAsTerminalCommando(text, textWriterSteamID);

        if (!cheat && !terminalCommand)
            chatFieldController.AddUITextMessage(text, textWriterSteamID);

        SendRecieveChatMessageAction();
    }

    void SendRecieveChatMessageAction()
    {
        if (OnRecieveChatMessage != null)
            OnRecieveChatMessage();
    }
}

[Serializable]
public class Message_IngameChat : Message_NetworkBehaviour_SteamID
{
    public string messageText;

    public Message_IngameChat(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, string p_messageText) : base(type, behaviour, steamID)
    {
        this.messageText = p_messageText;
    }
}
