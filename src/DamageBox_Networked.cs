/*
 * Damages only the local player. When the base reports a hit and trackedVia is set, it sends a
 * DamageBox_Hit message with the tracked object's index and the player's steamID. The host sends
 * it to the other players; a client sends it to the host.
 */
using Steamworks;

public class DamageBox_Networked : DamageBox
{
	public MonoBehaviour_ID_Network trackedVia;

	protected override bool HandleDamagePlayer(Network_Player player)
	{
		bool flag = false;
		if (player.IsLocalPlayer)
		{
			flag = base.HandleDamagePlayer(player);
			if (flag && trackedVia != null)
			{
				SendMessageNetworkedHit(player);
				flag = true;
			}
		}
		return flag;
	}

	private void SendMessageNetworkedHit(Network_Player entity)
	{
		// Looks up the network here if Start has not set it yet.
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = new Message_NetworkBehaviour_ID_SteamID(Messages.DamageBox_Hit, network.NetworkIDManager, trackedVia.ObjectIndex, entity.steamID);
		if (Raft_Network.IsHost)
		{
			network.RPC(message_NetworkBehaviour_ID_SteamID, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, message_NetworkBehaviour_ID_SteamID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}
}
