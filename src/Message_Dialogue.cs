/*
 * Network message asking peers to play voice data on a Dialogue. voiceDataIndex is a position in
 * that Dialogue's voiceDatas, or -1 for the host to choose, and voiceLineIndex selects the line.
 */
using Steamworks;
using UnityEngine;

[System.Serializable]
public class Message_Dialogue : Message_NetworkBehaviour_ID_SteamID
{
    public int voiceDataIndex;
    public int voiceLineIndex;

    public Message_Dialogue(Messages type, MonoBehaviour_Network behaviour, CSteamID steamID, uint networkID_ObjectIndex, int voiceDataIndex, int voiceLineIndex = -1) : base(type, behaviour, networkID_ObjectIndex, steamID)
    {
        this.voiceDataIndex = voiceDataIndex;
        this.voiceLineIndex = voiceLineIndex;
    }
}
