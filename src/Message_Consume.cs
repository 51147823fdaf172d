/*
 * A network message that names the consumed item by its UniqueIndex, so only an integer travels.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Consume : Message_NetworkBehaviour
{
    public int edibleItemIndex;

    public Message_Consume(Messages type, MonoBehaviour_Network behaviour, Item_Base edible)
        : base(type, behaviour)
    {
        edibleItemIndex = edible.UniqueIndex;
    }
}
