/*
 * Carries an array of behaviour messages alongside the base message's type and behaviour.
 */
using System;
[System.Serializable]
public class Message_AINetworkBehaviours_Create : Message_NetworkBehaviour
{
    /// <summary>
    /// The constructor leaves this null until it is assigned.
    /// </summary>
    public Message_NetworkBehaviour[] createMessages;

    public Message_AINetworkBehaviours_Create(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
    { }
}
