/*
 * Captures a wind turbine's state in an RGD_WindTurbine, stored under "RGDWindTurbine". On
 * restore, after the base restore, it is handed to the WindTurbine component on the rebuilt block.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - Block - Wind Turbine
/// </summary>
[System.Serializable]
public class RGD_Block_WindTurbine : RGD_Block
{
	public RGD_WindTurbine rgdWindTurbine;

    public RGD_Block_WindTurbine(RGDType type, Block block, WindTurbine windTurbine) : base(type, block)
    {
        this.rgdWindTurbine = new RGD_WindTurbine(windTurbine);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RGDWindTurbine", rgdWindTurbine);
    }

	public RGD_Block_WindTurbine(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while(sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch(v.Name)
			{
				case "RGDWindTurbine":
					this.rgdWindTurbine = (RGD_WindTurbine)v.Value;
					break;
			}
		}
	}
    public override void RestoreBlock(Block block)
    {
        base.RestoreBlock(block);
        // The turbine must be on the block's own object, not a child; if it isn't found, a log
        // line is written and the saved turbine state is not applied.
        WindTurbine wt = block.GetComponent<WindTurbine>();
        if (wt != null)
        {
            rgdWindTurbine.Restore(wt);
        }
        else
        {
            Debug.Log("Unable to find windturbine on block component transform.");
        }
    }
    protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		rgdWindTurbine = null;
	}
}
