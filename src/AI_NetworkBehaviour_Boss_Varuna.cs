/*
 * Network behaviour for a boss. The host applies damage-box hits reported by other players,
 * charge-hit messages play feedback and then go on to the animal handling, and ForceKill removes
 * invulnerability before dealing a 999999-damage hit through the host.
 */
using System;
using UnityEngine;
using SoundPair = Sound_DepthSelector.SoundPair;
using Steamworks;

public class AI_NetworkBehaviour_Boss_Varuna : AI_NetworkBehaviour_Animal
{
	[SerializeField] DamageBox_Networked networkedDamageBox;
	AI_StateMachine_Boss_Varuna bossSM;

	protected override void Start()
    {
        base.Start();
		// bossSM stays null if the state machine is of another type.
		this.bossSM = this.stateMachineAnimal as AI_StateMachine_Boss_Varuna;
	}

	public void ForceKill()
	{
		this.networkEntity.IsInvurnerable = false;
		ComponentManager<Network_Host>.Value.DamageEntity(this.bossSM.networkBehaviour.networkEntity, this.bossSM.networkBehaviour.transform, 999999, Vector3.zero, Vector3.up, EntityType.Player, null);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
			case Messages.DamageBox_Hit:

				// Only the host acts on these hits, and a hit naming the host's own local player
				// is skipped.
				if (Raft_Network.IsHost && networkedDamageBox != null)
				{
					Message_NetworkBehaviour_ID_SteamID hit_msg = msg as Message_NetworkBehaviour_ID_SteamID;
					Network_Player player = network.GetPlayerFromID(hit_msg.SteamID);
					if (player != null && !player.IsLocalPlayer)
					{
						networkedDamageBox.OnDamage?.Invoke(player);
					}
				}
				return false;

			case Messages.Charge_Hit:

				bossSM.HitSolidWithChargeFeedback();
				// This uses break rather than return, so the message also reaches the base
				// handler.
				break;
		}

		return base.Deserialize(msg, remoteID);
	}

    public override RGD_AI_NetworkBehaviour Create_SaveData()
	{
		return new RGD_AI_NetworkBehaviour(this);
	}
}
