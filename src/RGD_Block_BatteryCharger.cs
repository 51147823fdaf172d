using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// A RGD based on a BatteryCharger
/// </summary>
[Serializable]
public class RGD_Block_BatteryCharger : RGD_Block
{
    public RGD_BatteryCharger rgdBatteryCharger;

    /// <summary>
    /// Constructor for BatteryCharger RGD. Collects all relevant data from the passed BatteryCharger
    /// </summary>
    /// <param name="type">The type of the RGD</param>
    /// <param name="block">The block thats a BatteryCharger</param>
    /// <param name="batteryCharger">The bateryCHarger for this RGD</param>
    public RGD_Block_BatteryCharger(RGDType type, Block block, BatteryCharger batteryCharger) : base(type, block)
    {
        this.rgdBatteryCharger = new RGD_BatteryCharger(batteryCharger);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RGDBatteryCharger", rgdBatteryCharger);
    }
    public RGD_Block_BatteryCharger(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "RGDBatteryCharger":
                    this.rgdBatteryCharger = (RGD_BatteryCharger)current.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        this.rgdBatteryCharger = null;
    }
}
