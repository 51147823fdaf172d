/*
 * Saves the Steam ID of the player a stone bird is targeting. On load, RestoreBird looks that
 * player up through the network component to retarget the bird, and puts the animator back into
 * its stone-carrying pose when the drop-stone state holds a stone.
 */
using UnityEngine;
using System;
using Steamworks;
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_Stonebird : RGD_AI_NetworkBehaviour
{
    public ulong targetSteamID;

    public RGD_Stonebird(AI_NetworkBehaviour_StoneBird stonebirdBehaviour) : base(stonebirdBehaviour)
    {
        // A bird with no target is stored as 0.
        this.targetSteamID = stonebirdBehaviour.stateMachineStoneBird.target == null ? 0 : stonebirdBehaviour.stateMachineStoneBird.target.steamID.m_SteamID;
    }

    public void RestoreBird(AI_NetworkBehaviour_StoneBird stonebirdBehaviour)
    {
        CSteamID steamID = new CSteamID(this.targetSteamID);
        // An ID of 0 is not a valid CSteamID, so an untargeted bird keeps whatever target it
        // already has.
        if(steamID.IsValid())
        {
            Raft_Network network = ComponentManager<Raft_Network>.Value;
            if(network != null)
            {
                stonebirdBehaviour.stateMachineStoneBird.target = network.GetPlayerFromID(steamID);
            }
        }

        // This reads the live drop-stone state rather than a saved field, so its result depends on
        // what that state holds when RestoreBird is called.
        if (stonebirdBehaviour.stateMachineStoneBird.dropStoneState.HasStone)
        {
            stonebirdBehaviour.stateMachineStoneBird.animController.SetBool("HasStone", true);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("TargetSteamID", targetSteamID);
    }

    public RGD_Stonebird(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator serializationEnumerator = info.GetEnumerator();
        while (serializationEnumerator.MoveNext())
        {
            SerializationEntry entry = serializationEnumerator.Current;

            switch (entry.Name)
            {
                case "TargetSteamID":
                    this.targetSteamID = Helper.ObjToValue<ulong>(entry.Value);
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // A missing entry also means no target.
        this.targetSteamID = 0;
    }
}
