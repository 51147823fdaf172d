/*
 * Saved boar: besides the creature data, the player it was after (by Steam id, 0 for none), which
 * RestoreBoar looks up again.
 */
using System;
using System.Runtime.Serialization;
using Steamworks;

[Serializable]
public class RGD_Boar : RGD_AI_NetworkBehaviour
{
	public ulong enemyTargetSteamID;

	public RGD_Boar(AI_NetworkBehaviour_Boar boar) : base(boar)
	{
		enemyTargetSteamID = boar.boarSM.enemyTarget == null ? 0 : boar.boarSM.enemyTarget.steamID.m_SteamID;
	}

	public void RestoreBoar(AI_NetworkBehaviour_Boar boar)
	{
		CSteamID steamID = new CSteamID(enemyTargetSteamID);
		if (steamID.IsValid())
		{
			boar.boarSM.enemyTarget = boar.Network.GetPlayerFromID(steamID);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("EnemyTargetSteamID", enemyTargetSteamID);
	}

	public RGD_Boar(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "EnemyTargetSteamID":
				enemyTargetSteamID = (ulong)entry.Value;
				break;
			}
		}
	}
}
