using System.Collections.Generic;
using UnityEngine;

public class MonoBehaviour_ID_Network : MonoBehaviour_ID
{
    private List<Message> messages = new List<Message>();

    public List<Message> MessagesStack
    {
        get { return messages; }
    }

    public virtual void Clean()
    {
        MessagesStack.Clear();
    }

    #region Messages stack

    /// <summary>
    /// Add a message to the stack that will be sent this network-tick.
    /// </summary>
    protected void AddMessage(Message_NetworkBehaviour msg)
    {
        if (msg != null)
            MessagesStack.Add(msg);
    }

    /// <summary>
    /// Add a bunch of messages to the stack that will be sent this network-tick.
    /// </summary>
    protected void AddMessage(List<Message_NetworkBehaviour> msgs)
    {
        if (msgs.ContainsItems())
            MessagesStack.AddRange(msgs);
    }

    #endregion

    public virtual void Serialize_Create()
    {

    }

    public virtual void Serialize_CreateFromIDManager(List<Message_NetworkBehaviour> msgs)
    {

    }

    public virtual bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        return false;
    }
}
