/*
 * Wraps a placeable fuel tank's tank in an RGD_Tank when saving, stored under "Tank". On restore,
 * the rebuilt block's Placeable_Tank amount is set from the saved tankValue.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block_FuelTank
/// </summary>
[System.Serializable]
public class RGD_Block_FuelTank : RGD_Block
{
	public RGD_Tank rgdTank;

    /// <summary>
    /// The base block data comes from the Block component on the same object as the tank, and the
    /// type is fixed to Block_FuelTank.
    /// </summary>
    public RGD_Block_FuelTank(Placeable_Tank fuelTank) : base(RGDType.Block_FuelTank, fuelTank.GetComponent<Block>())
    {
        this.rgdTank = new RGD_Tank(fuelTank.tank);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Tank", rgdTank);
    }

    public override void RestoreBlock(Block block)
    {
		base.RestoreBlock(block);
		// A null block, or one without a Placeable_Tank, gets only the base restore.
		if(block != null)
		{
			Placeable_Tank fuelTank = block.GetComponent<Placeable_Tank>();
			if(fuelTank != null)
			{
				fuelTank.tank.SetTankAmount(rgdTank.tankValue);
			}
		}
	}

	public RGD_Block_FuelTank(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while(sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch(v.Name)
			{
				case "Tank":
					this.rgdTank = Helper.ObjToValue<RGD_Tank>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		rgdTank = null;
	}
}
