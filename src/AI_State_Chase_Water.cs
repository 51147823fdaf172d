/*
 * A chase variant that targets only players passing Helper.IsValidWaterTarget and keeps the chase
 * point under water.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class AI_State_Chase_Water : AI_State_Chase
{
	public override void UpdateState()
	{
		base.UpdateState();
		// Runs after the base update and drops a target that is no longer a valid water target.
		if (Raft_Network.IsHost && !Helper.IsValidWaterTarget(target))
		{
			target = FindNewTarget();
		}
	}

	protected override void Chase(Network_Player targetPlayer, Vector3 chasePosition)
	{
		// Aims 0.75 above the feet but never above -1; feet at 0.5 give -1, and feet at -3 give
		// -2.25.
		chasePosition += Vector3.up * 0.75f;
		if (chasePosition.y > -1f)
		{
			chasePosition.y = -1f;
		}
		base.Chase(targetPlayer, chasePosition);
	}

	protected override Network_Player FindNewTarget()
	{
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		Network_Player network_Player = null;
		float num = float.MaxValue;
		// Takes the nearest valid remote user by distance; if there is none, it switches to
		// fallbackState and returns null.
		foreach (KeyValuePair<CSteamID, Network_Player> remoteUser in network.remoteUsers)
		{
			Network_Player value = remoteUser.Value;
			if (!(value == null) && Helper.IsValidWaterTarget(value))
			{
				float num2 = Vector3.Distance(((Component)value).transform.position, ((Component)stateMachine).transform.position);
				if (network_Player == null || num2 < num)
				{
					num = num2;
					network_Player = value;
				}
			}
		}
		if (network_Player != null)
		{
			return network_Player;
		}
		stateMachine.ChangeState(fallbackState);
		return null;
	}
}
