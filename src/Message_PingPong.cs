/*
 * Ping or pong message stamped with a send time, which is zero when omitted.
 */
using System;

[Serializable]
public class Message_PingPong: Message
{

    public float timeSent;

    public Message_PingPong(Messages type, float timeSent = 0f)
    {
        Type = type;
        this.timeSent = timeSent;
    }

}
