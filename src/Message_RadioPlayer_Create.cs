/*
 * Carries radio state across the network. The create message snapshots each non-null radio as an
 * RGD_RadioPlayer record, and RestoreRadios later applies each record to the radio whose
 * ObjectIndex matches it. The toggle message names one radio by its network ID and carries a
 * cassette playback position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[global::System.Serializable]
public class Message_RadioPlayer_Create : Message_NetworkBehaviour
{
	public Message_RadioPlayer_Create(Messages type, MonoBehaviour_Network behaviour, RadioPlayer[] radioPlayers) : base(type, behaviour)
	{
		List<RGD_RadioPlayer> list = new List<RGD_RadioPlayer>();
		for (int i = 0; i < radioPlayers.Length; i++)
		{
			if (radioPlayers[i] != null)
			{
				RGD_RadioPlayer rgdradioPlayer = radioPlayers[i].GetRGDRadioPlayer();
				list.Add(rgdradioPlayer);
			}
		}
		this.rgdRadioPlayers = list.ToArray();
	}

	public void RestoreRadios(RadioPlayer[] radioPlayers, NetworkIDManager networkIDManager)
	{
		RGD_RadioPlayer[] array = this.rgdRadioPlayers;
		for (int i = 0; i < array.Length; i++)
		{
			RGD_RadioPlayer rgd = array[i];
			// Null records are skipped. Each remaining record goes to the first radio with the
			// same object index. Records with no matching radio are ignored, and a later radio
			// with a duplicate index never gets restored.
			if (rgd != null)
			{
				for (int j = 0; j < radioPlayers.Length; j++)
				{
					RadioPlayer radioPlayer = radioPlayers[j];
					if (!(radioPlayer == null))
					{
						if (rgd.objectIndex == radioPlayer.ObjectIndex)
						{
							radioPlayer.RestoreRadio(rgd);
							break;
						}
					}
				}
			}
		}
	}

	[SerializeField]
	private RGD_RadioPlayer[] rgdRadioPlayers;
}

[global::System.Serializable]
public class Message_RadioPlayer_Toggle : Message_NetworkBehaviour_ID
{
	public Message_RadioPlayer_Toggle(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int timelinePosition) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.timelinePosition = timelinePosition;
	}

	public int timelinePosition;
}
