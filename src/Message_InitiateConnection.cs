/*
 * Connection request carrying the sender's app build ID and a password string.
 */
using System;

[Serializable]
public class Message_InitiateConnection : Message
{

    public int appBuildID;
    public string password;

    public Message_InitiateConnection(Messages type, int appBuildID, string password) : base(type)
    {
        this.appBuildID = appBuildID;
        this.password = password;
    }

}
