/*
 * Snapshots sprinklers that still hold water or a battery into RGD_Sprinkler records, and later
 * hands each record to the live sprinkler with the same object index.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Message_Sprinkler_Create : Message_NetworkBehaviour
{
	public Message_Sprinkler_Create(Messages type, MonoBehaviour_Network behaviour, Sprinkler[] sprinklers) : base(type, behaviour)
	{
		// With null input rgdSprinklers stays null, and RestoreSprinklers treats that as nothing
		// to restore.
		if (sprinklers == null)
		{
			return;
		}
		List<RGD_Sprinkler> list = new List<RGD_Sprinkler>();
		for (int i = 0; i < sprinklers.Length; i++)
		{
			Sprinkler sprinkler = sprinklers[i];
			// A sprinkler is saved only if its tank amount is above 0 or its battery slot is
			// filled; for example, tank 0 with an empty slot is left out.
			if (!(sprinkler == null) && (sprinkler.waterTank.CurrentTankAmount > 0f || !sprinkler.battery.BatterySlotIsEmpty))
			{
				list.Add(new RGD_Sprinkler(sprinklers[i]));
			}
		}
		this.rgdSprinklers = list.ToArray();
	}

	public void RestoreSprinklers(Sprinkler[] sprinklers)
	{
		if (sprinklers == null || !sprinklers.ContainsItems())
		{
			return;
		}
		if (this.rgdSprinklers == null || !this.rgdSprinklers.ContainsItems())
		{
			return;
		}
		for (int i = 0; i < this.rgdSprinklers.Length; i++)
		{
			RGD_Sprinkler rgd_Sprinkler = this.rgdSprinklers[i];
			// The inner scan stops at the first sprinkler with a matching index, and records with
			// no match are ignored.
			for (int j = 0; j < sprinklers.Length; j++)
			{
				Sprinkler sprinkler = sprinklers[j];
				if (rgd_Sprinkler.sprinklerObjectIndex == sprinkler.ObjectIndex)
				{
					rgd_Sprinkler.RestoreSprinkler(sprinkler);
					break;
				}
			}
		}
	}

	public RGD_Sprinkler[] rgdSprinklers;
}
