/*
 * Adds one uint index field to the base network behaviour message.
 */
using System;

[Serializable]
public class Message_SharkBait : Message_NetworkBehaviour
{
    public uint sharkBaitObjectIndex;

    /// <summary>
    /// The constructor leaves the index at zero, so callers assign it afterwards.
    /// </summary>
    public Message_SharkBait(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
    {
    }
}
