/*
 * Extends the melee attack so that a successful hit makes the AI carry the player through an
 * AttachPlayer component. The host refuses to start an attack on a player who is already attached
 * and moves to playerAlreadyAttachedState instead. After a hit, it starts carrying, switches to
 * successfullAttachState and sends an AttachPlayerMeleeAttack message to the other peers.
 * FakeDeserialize is the receiving side: it finds the player from the message's Steam ID and
 * starts carrying locally.
 */
using System;
using Steamworks;
using UnityEngine;

public class AI_State_MeleeAttackAttach : AI_State_MeleeAttack
{
	protected override void Start()
	{
		base.Start();
		this.networkBehaviour = this.stateMachine.GetComponent<AI_NetworkBehaviour>();
		this.network = ComponentManager<Raft_Network>.Value;
	}

	protected override void StartAttack(Network_Player player)
	{
		// Checked before the base attack, so no cooldown or animation starts for an already
		// attached player.
		if (Raft_Network.IsHost && player.PlayerNetworkManager.IsAttached)
		{
			this.stateMachine.ChangeState(this.playerAlreadyAttachedState);
			return;
		}
		base.StartAttack(player);
	}

	protected override void SuccessFullAttackCall(Network_Player player)
	{
		base.SuccessFullAttackCall(player);
		if (Raft_Network.IsHost && this.attachPlayer != null && !player.PlayerNetworkManager.IsAttached)
		{
			this.StartCarryingPlayer(player);
			this.stateMachine.ChangeState(this.successfullAttachState);
			player.Network.RPC(new Message_NetworkBehaviour_ID_SteamID(Messages.AttachPlayerMeleeAttack, player.Network.NetworkIDManager, this.networkBehaviour.ObjectIndex, player.steamID), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	private void StartCarryingPlayer(Network_Player player)
	{
		this.attachPlayer.StartCarryingPlayer(player, this.manipulatePosition);
	}

	public bool FakeDeserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type == Messages.AttachPlayerMeleeAttack)
		{
			Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = msg as Message_NetworkBehaviour_ID_SteamID;
			Network_Player playerFromID = this.network.GetPlayerFromID(message_NetworkBehaviour_ID_SteamID.SteamID);
			this.StartCarryingPlayer(playerFromID);
			return false;
		}
		return false;
	}

	public AttachPlayer attachPlayer;

	public AI_State successfullAttachState;

	public AI_State playerAlreadyAttachedState;

	public bool manipulatePosition = true;

	private AI_NetworkBehaviour networkBehaviour;

	private Raft_Network network;
}
