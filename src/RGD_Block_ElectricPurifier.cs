/*
 * Snapshot of an electric purifier block, taken from its Electric_Purifier component: the tank
 * amount, the battery in its slot and the object index, each written under a named key and read
 * back. On restore, after the base block restore, the battery and tank are reapplied; a null
 * battery or a tank amount that is not positive is skipped.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_ElectricPurifier
/// </summary>
[System.Serializable]
public class RGD_Block_ElectricPurifier : RGD_Block
{
	// battery items in here
	// tankAmount needs to be saved
	public RGD_Battery rgdBattery;
	public float tankAmount;
	public uint objectIndex;

	public RGD_Block_ElectricPurifier(Electric_Purifier purifier) : base(RGDType.Block_Electric_Purifier, purifier.GetComponent<Block_ElectricPurifier>())
	{
		// An empty tank is saved as -1 rather than 0. For example, 0 becomes -1 and restore skips
		// it, while 3.5 is saved and reapplied.
		this.tankAmount = purifier.tank.CurrentTankAmount > 0 ? purifier.tank.CurrentTankAmount : -1;

		this.rgdBattery = purifier.battery.BatterySlotIsEmpty ? null : new RGD_Battery(purifier.battery);

		this.objectIndex = purifier.ObjectIndex;
	}

	public override void RestoreBlock(Block block)
	{
		base.RestoreBlock(block);

		Electric_Purifier purifier = block.GetComponent<Electric_Purifier>();

		if(purifier == null)
		{
			return;
		}

		// battery
		if (rgdBattery != null)
		{
			rgdBattery.RestoreBattery(purifier.battery);
		}

		// tank
		if (tankAmount > 0)
		{
			purifier.tank.SetTankAmount(tankAmount);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RGDBattery", rgdBattery);
		info.AddValue("TankAmount", tankAmount);
		info.AddValue("ObjectIndex", objectIndex);
	}

	public RGD_Block_ElectricPurifier(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while(sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch(v.Name)
			{
				// Both BatteryUses (an int count turned into a new RGD_Battery) and RGDBattery (a
				// stored object) fill rgdBattery; if both are present, the one enumerated later
				// wins.
				case "BatteryUses":
					this.rgdBattery = new RGD_Battery(Helper.ObjToValue<int>(v.Value));
					break;
				case "TankAmount":
					this.tankAmount = Helper.ObjToValue<float>(v.Value);
					break;
				case "ObjectIndex":
					this.objectIndex = Helper.ObjToValue<uint>(v.Value);
					break;
				case "RGDBattery":
					this.rgdBattery = (RGD_Battery)v.Value;
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		rgdBattery = null;
		tankAmount = -1;
		objectIndex = 0;
	}
}
