/*
 * A network message that carries an item as its UniqueIndex rather than as an object.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Item : Message_NetworkBehaviour
{
    public int itemIndex;

    public Message_Item(Messages type, MonoBehaviour_Network behaviour, Item_Base item)
        : base(type, behaviour)
    {
        itemIndex = item.UniqueIndex;
    }
}
