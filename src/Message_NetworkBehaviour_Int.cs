/*
 * Behaviour-addressed message, with no network ID, that carries one integer set by the constructor
 * and read through IntegerValue.
 */
using Steamworks;
using System;
using UnityEngine;

[Serializable]
public class Message_NetworkBehaviour_Int : Message_NetworkBehaviour
{

    [SerializeField]
    private int i;

    public int IntegerValue
    {
        get
        {
            return i;
        }
    }

    public Message_NetworkBehaviour_Int(Messages type, MonoBehaviour_Network behaviour, int integerValue) : base(type, behaviour)
    {
        i = integerValue;
    }

}
