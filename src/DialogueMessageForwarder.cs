/*
 * Receives network messages for its object and passes Dialogue messages to the linked Dialogue,
 * with the sender resolved to a player from the message's Steam ID. Every other message type goes
 * to the base handler.
 */
using Steamworks;
using UnityEngine;

public class DialogueMessageForwarder : MonoBehaviour_ID_Network
{
    [SerializeField] private Dialogue dialogue;
    private Raft_Network network;

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Dialogue:
                Message_Dialogue dialogueMsg = msg as Message_Dialogue;
                if (msg != null)
                {
                    // Raft_Network is looked up on the first dialogue message and kept afterwards.
                    if (network == null)
                    {
                        network = ComponentManager<Raft_Network>.Value;
                    }

                    dialogue.PlayVoice(dialogueMsg, network.GetPlayerFromID(dialogueMsg.SteamID));
                    return true;
                }
                break;
        }
        return base.Deserialize(msg, remoteID);
    }
}
