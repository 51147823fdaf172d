/*
 * Picks a landing point like the base state but rejects points within minDistanceFromPlayer of any
 * player in the network's remoteUsers, retrying for up to 200 rounds.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class AI_State_AirLand_AwayFromPlayer : AI_State_AirLand
{
    [SerializeField]
    private float minDistanceFromPlayer = 3f;

    private Dictionary<CSteamID, Network_Player> users;
    protected override void Start()
    {
        base.Start();
        if(ComponentManager<Raft_Network>.Value != null)
        {
            users = ComponentManager<Raft_Network>.Value.remoteUsers;
        }
    }
    public override bool SetRandomLandPosition()
    {
        if (!base.SetRandomLandPosition())
        {
            return false;
        }
        int i = 0;
        while (i < 200)
        {
            i++;
            bool playerNearby = false;
            foreach (Network_Player player in users.Values)
            {
                if (player != null && Vector3.Distance(landPosition, player.transform.position) <= this.minDistanceFromPlayer)
                {
                    playerNearby = true;
                    Debug.DrawLine(landPosition, landPosition + Vector3.up * 3f, Color.red, 2f);
                    // A nearby player triggers a fresh base pick and a new round over all players.
                    // A failed pick, or 200 rounds that each find a player nearby, returns false
                    // and leaves the last rejected point in landPosition.
                    if (!base.SetRandomLandPosition())
                    {
                        return false;
                    }
                    break;
                }
            }
            if (!playerNearby)
            {
                return true;
            }
        }

        return false;
    }
}
