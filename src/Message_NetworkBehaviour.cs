/*
 * Base for messages addressed to one networked behaviour. The constructor copies that behaviour's
 * object index and behaviour index into the one-letter fields o and b, and the two properties read
 * and write those fields.
 */
using Steamworks;
using System;

[Serializable]
public class Message_NetworkBehaviour: Message
{

    public uint o;
    public uint b;
    public uint ObjectIndex
    {
        get
        {
            return o;
        }
        set
        {
            o = value;
        }
    }
    public uint BehaviourIndex
    {
        get
        {
            return b;
        }
        set
        {
            b = value;
        }
    }

    public Message_NetworkBehaviour(Messages type, MonoBehaviour_Network behaviour) : base(type)
    {
        ObjectIndex = behaviour.ObjectIndex;
        BehaviourIndex = behaviour.BehaviourIndex;
    }
    
}
