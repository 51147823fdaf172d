/*
 * Networked chair block: it adds its network ID under the Chair type once placed and removes it on
 * destroy, and it saves as a plain block record. Of incoming messages it handles only seat take
 * and leave, which go to the PlayerSeat.
 */
using System;
using Steamworks;
using UnityEngine;

public class Chair : MonoBehaviour_ID_Network, IBlockPlaced
{
    [SerializeField]
    private PlayerSeat multiplePlayerSeat = null;
    protected override void OnDestroy()
    {
        base.OnDestroy();
        NetworkIDManager.RemoveNetworkID(this, typeof(Chair));
    }

    void IBlockPlaced.OnBlockPlacedInterface() => NetworkIDManager.AddNetworkID(this, typeof(Chair));

    public override RGD Serialize_Save() => new RGD_Block(RGDType.Block, GetComponent<Block>());

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages type = msg.Type;
        // Any other message type is reported as unhandled with false, without reaching the base
        // class.
        return type == Messages.PlayerSeat_Take || type == Messages.PlayerSeat_Leave ?
            multiplePlayerSeat.HandleDeserialize(msg, remoteID) : false;
    }
}
