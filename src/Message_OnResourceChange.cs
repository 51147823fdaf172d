/*
 * Network message that tells other clients whether a regenerative resource is ready, adding that
 * flag to the base network message fields.
 */
using UnityEngine;

[System.Serializable] public class Message_OnResourceChange : Message_NetworkBehaviour_ID
{
    public bool resourceReady;

    public Message_OnResourceChange(Messages p_messageType, MonoBehaviour_Network p_behaviour, uint networkID_ObjectIndex, bool p_resourceReady) : base(p_messageType, p_behaviour, networkID_ObjectIndex)
    {
        this.resourceReady = p_resourceReady;
    }
}
