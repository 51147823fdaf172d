/*
 * Saved receiver block: besides the block, the receiver's object index, its tuned frequency (numbers
 * and selected digit), its battery and whether that is on, and the object indexes of the antenna
 * blocks connected to it (-1 for an empty antenna slot). Reciever.Restore puts it back; joining
 * players get it through RestoreLate, once the blocks around the receiver exist.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_Reciever : RGD_Block
{
	public uint recieverObjectIndex;

	public int[] frequencyNumbers;

	public int frequencyNumberIndex;

	public RGD_Battery rgdBattery;

	public bool batteryOn;

	public int[] antennaBlockIndexes;

	public RGD_Reciever(RGDType type, Reciever reciever, int[] frequencyNumbers, int frequencyNumberIndex) : base(type, reciever.GetComponent<Block>())
	{
		recieverObjectIndex = reciever.ObjectIndex;
		this.frequencyNumbers = frequencyNumbers;
		this.frequencyNumberIndex = frequencyNumberIndex;
		rgdBattery = reciever.battery.BatterySlotIsEmpty ? null : new RGD_Battery(reciever.battery);
		batteryOn = reciever.battery.On;
		antennaBlockIndexes = new int[reciever.antennas.Length];
		for (int i = 0; i < reciever.antennas.Length; i++)
		{
			Reciever_Antenna antenna = reciever.antennas[i];
			antennaBlockIndexes[i] = antenna != null ? (int)antenna.GetComponent<Block>().ObjectIndex : -1;
		}
	}

	public IEnumerator RestoreLate(float delay, Reciever reciever)
	{
		yield return new WaitForSeconds(delay);
		if (reciever != null)
		{
			reciever.Restore(this);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RecieverObjectIndex", recieverObjectIndex);
		info.AddValue("FrequencyNumbers", frequencyNumbers);
		info.AddValue("FrequencyNumberIndex", frequencyNumberIndex);
		info.AddValue("Battery", rgdBattery);
		info.AddValue("BatteryOn", batteryOn);
		info.AddValue("AntennaBlockIndexes", antennaBlockIndexes);
	}

	public RGD_Reciever(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "RecieverObjectIndex":
				recieverObjectIndex = (uint)entry.Value;
				break;
			case "FrequencyNumbers":
				frequencyNumbers = (int[])entry.Value;
				break;
			case "FrequencyNumberIndex":
				frequencyNumberIndex = (int)entry.Value;
				break;
			case "Battery":
				rgdBattery = (RGD_Battery)entry.Value;
				break;
			case "BatteryOn":
				batteryOn = (bool)entry.Value;
				break;
			case "AntennaBlockIndexes":
				antennaBlockIndexes = (int[])entry.Value;
				break;
			}
		}
	}
}
