/*
 * Builds a network message holding saved state for battery chargers, leaving out those with both
 * slots empty and no fuel, and later applies each record to the charger whose object index
 * matches.
 */
using Steamworks;
using System;
using System.Collections.Generic;


[Serializable]
public class Message_BatteryCharger_Create : Message_NetworkBehaviour
{
	public RGD_BatteryCharger[] rgdBatteryChargers;

	public Message_BatteryCharger_Create(Messages type, MonoBehaviour_Network behaviour, BatteryCharger[] batteryChargers) : base(type, behaviour)
	{
		if (batteryChargers != null)
		{
			List<RGD_BatteryCharger> chargers = new List<RGD_BatteryCharger>();
			for (int i = 0; i < batteryChargers.Length; i++)
			{
				BatteryCharger charger = batteryChargers[i];
				if (charger != null)
				{
					// A charger is included if either slot holds a battery or its tank has any
					// fuel.
					if (!charger.batteryL.BatterySlotIsEmpty || !charger.batteryR.BatterySlotIsEmpty || charger.fuelTank.CurrentTankAmount != 0)
					{
						chargers.Add(new RGD_BatteryCharger(batteryChargers[i]));
					}
				}
			}
			rgdBatteryChargers = chargers.ToArray();
		}
	}

	public void RestoreBatteryChargers(BatteryCharger[] batteryChargers)
	{
		if (batteryChargers == null || !batteryChargers.ContainsItems())
        {
			return;
        }
		if (rgdBatteryChargers == null || !rgdBatteryChargers.ContainsItems())
		{
			return;
		}

		// Each record restores the first charger with the same object index; records with no match
		// are dropped.
		for(int k = 0; k < rgdBatteryChargers.Length; k++)
        {
			RGD_BatteryCharger rgdBattery = rgdBatteryChargers[k];
			for (int i = 0; i < batteryChargers.Length; i++)
			{
				BatteryCharger iCharger = batteryChargers[i];
				if (rgdBattery.objectIndex == iCharger.ObjectIndex)
				{
					rgdBattery.RestoreBatteryCharger(iCharger);
					break;
				}
			}
		}

	}
}
