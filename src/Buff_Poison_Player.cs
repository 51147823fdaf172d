/*
 * Player poison buff that acts on each tick: it shows the poison or radiation screen overlay for
 * the local player and plays the asset's sound at the player's position.
 */
using System;
using FMODUnity;

[Serializable]
public class Buff_Poison_Player : Buff_Poison
{
	private PlayerBuffManager playerBuffManager;

	private Network_Player networkPlayer;

	public override void OnBuffApplied(BuffManager buffmanager, SO_Buff buffAsset)
	{
		base.OnBuffApplied(buffmanager, buffAsset);
		playerBuffManager = buffmanager as PlayerBuffManager;
		networkPlayer = playerBuffManager.networkPlayer;
	}

	protected override void TickDamage()
	{
		base.TickDamage();
		// Overlays appear only for the player this machine controls, and buff types other than
		// these two show none.
		if (networkPlayer != null && networkPlayer.IsLocalPlayer)
		{
			ScreenEffectManager screenEffectManager = playerBuffManager.screenEffectManager;
			switch (buffAsset.BuffType)
			{
			case BuffType.Poison:
				screenEffectManager.screenImage_Poison.Enable(playerBuffManager, screenEffectManager.screenEffect_Poison);
				break;
			case BuffType.Radiation:
				screenEffectManager.screenImage_Radiation.Enable(playerBuffManager, screenEffectManager.screenEffect_Radiation);
				break;
			}
		}
		// The sound sits outside the local-player check, so every machine running this buff plays
		// it at the affected player's position.
		RuntimeManager.PlayOneShotSafe(buffAsset.eventRef_sound, networkPlayer.transform.position);
	}
}
