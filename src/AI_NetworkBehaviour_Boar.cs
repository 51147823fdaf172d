/*
 * Network behaviour for the boar. It saves boar-specific data and restores it after the base
 * restore, and it carries or drops a player when impale or release messages arrive.
 */
using System;
using UnityEngine;
using SoundPair = Sound_DepthSelector.SoundPair;
using Steamworks;

public class AI_NetworkBehaviour_Boar : AI_NetworkBehaviour_Animal
{
	public AI_StateMachine_Boar boarSM;

    public override RGD_AI_NetworkBehaviour Create_SaveData()
    {
		return new RGD_Boar(this);
    }

    public override void OnRestoreFinished(RGD_AI_NetworkBehaviour rgdNetworkBehaviour)
    {
        base.OnRestoreFinished(rgdNetworkBehaviour);
		RGD_Boar boarSave = rgdNetworkBehaviour as RGD_Boar;
		// Save data of another type restores only the base part.
		if (boarSave == null)
			return;
		boarSave.RestoreBoar(this);
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.Boar_Impale_Player:

				Message_NetworkBehaviour_ID_SteamID newMsg = msg as Message_NetworkBehaviour_ID_SteamID;
				// A second impale is ignored and returns false while a player is already carried;
				// a release does the same when nobody is attached.
				if (boarSM.attachPlayer.HasPlayerAttached == false)
				{
					boarSM.attachPlayer.StartCarryingPlayer(Network.GetPlayerFromID(newMsg.SteamID), true);
					return true;
				}
				return false;

			case Messages.Boar_Depale_Player:
				
				if(boarSM.attachPlayer.HasPlayerAttached == true)
				{
					boarSM.attachPlayer.StopCarryingPlayer();
					return true;
				}
				return false;

			default:
				return base.Deserialize(msg, remoteID);
		}
	}
}
