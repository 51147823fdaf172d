/*
 * Behaviour-addressed message that carries a network ID object index plus one integer payload.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_NetworkBehaviour_ID_Int : Message_NetworkBehaviour_ID
{

    /// <summary>
    /// SerializeField keeps this private value serialized; outside code sets it only through the
    /// constructor and reads it through IntegerValue.
    /// </summary>
    [SerializeField]
    private int i;
    
    public int IntegerValue
    {
        get
        {
            return i;
        }
    }

    public Message_NetworkBehaviour_ID_Int(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int integerValue) : base(type, behaviour, networkID_ObjectIndex)
    {
        i = integerValue;
    }

}
