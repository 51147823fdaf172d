/*
 * Saved recycler: the extractor's tanks plus the battery in it (null when the slot is empty).
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Recycler : RGD_Extractor
{
	public RGD_Battery rgdBattery;

	public RGD_Recycler(Placeable_RecyclerExtractor recycler) : base(recycler)
	{
		// A null rgdBattery stands for an empty battery slot. Restoring then leaves the recycler's
		// battery slot untouched.
		rgdBattery = recycler.battery.BatterySlotIsEmpty ? null : new RGD_Battery(recycler.battery);
	}

	public override void RestoreExtractor(Placeable_Extractor extractor)
	{
		// The base restores the extractor's tanks first. The battery is put back only when the
		// extractor is a recycler and a battery was saved.
		base.RestoreExtractor(extractor);
		Placeable_RecyclerExtractor recycler = extractor as Placeable_RecyclerExtractor;
		if (recycler != null && rgdBattery != null)
		{
			rgdBattery.RestoreBattery(recycler.battery);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		// A null battery is written as null under this key, and the deserializing constructor
		// reads it back under the same key.
		info.AddValue("RecyclerBattery", rgdBattery);
	}

	public RGD_Recycler(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "RecyclerBattery":
				rgdBattery = (RGD_Battery)entry.Value;
				break;
			}
		}
	}
}
