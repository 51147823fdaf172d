/*
 * Pairs a networked pickup with the PickupChanneling component on the same object, which
 * RequireComponent guarantees and Awake caches. PickupChannel messages are handed to that
 * component; all other messages go to the base deserializer.
 */
using Steamworks;
using UnityEngine;

/// <summary>
/// Channel a pickup before picking up.
/// </summary>
[RequireComponent(typeof(PickupChanneling))]
public class PickupItem_Networked_Channeling : PickupItem_Networked
{
    private PickupChanneling pickupChannelingScript;

    void Awake()
    {
        pickupChannelingScript = GetComponent<PickupChanneling>();
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        if (msg.Type == Messages.PickupChannel)
        {
            return pickupChannelingScript.HandleNetworkMessageDeserialze(msg as Message_PickupChannel);
        }

        return base.Deserialize(msg, remoteID);
    }
}
