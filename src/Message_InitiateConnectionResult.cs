/*
 * Reply to a connection request, carrying an InitiateResult and a GameMode; the constructor sets
 * Type itself.
 */
using System;

[Serializable]
public class Message_InitiateConnectionResult : Message
{
    public InitiateResult result;
    public GameMode gameMode;

    public Message_InitiateConnectionResult(Messages type, InitiateResult result, GameMode gameMode)
    {
        Type = type;
        this.result = result;
        this.gameMode = gameMode;
    }

}
