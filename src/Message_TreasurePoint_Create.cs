/*
 * Packs a set of treasure points into their networked save records for one message. Null entries
 * are skipped, and a null input array leaves rgd_treasurePoints null rather than empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using FMODUnity;
using System;

[Serializable]
public class Message_TreasurePoint_Create : Message_NetworkBehaviour
{
	public RGD_TreasurePoint_Networked[] rgd_treasurePoints;

	public Message_TreasurePoint_Create(Messages type, MonoBehaviour_Network behaviour, TreasurePoint[] treasurePoints) : base(type, behaviour)
	{
		List<RGD_TreasurePoint_Networked> tempTreasurePoints = new List<RGD_TreasurePoint_Networked>();
		if (treasurePoints == null)
		{
			return;
		}

		for (int i = 0; i < treasurePoints.Length; i++)
		{
			if (treasurePoints[i] != null)
			{
				tempTreasurePoints.Add(treasurePoints[i].GetSave());
			}
		}
		this.rgd_treasurePoints = tempTreasurePoints.ToArray();
	}
}
