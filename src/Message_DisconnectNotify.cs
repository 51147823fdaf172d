/*
 * Notifies peers that the player with the stored Steam ID is disconnecting, with a reason and a
 * save-game flag.
 */
using Steamworks;
using System;

[Serializable]
public class Message_DisconnectNotify : Message_SteamID
{

    public DisconnectReason disconnectReason;
    public bool saveGame;

    public Message_DisconnectNotify(Messages type, CSteamID id, DisconnectReason disconnectReason, bool saveGame) : base(type, id)
    {
        this.disconnectReason = disconnectReason;
        this.saveGame = saveGame;
    }

}
