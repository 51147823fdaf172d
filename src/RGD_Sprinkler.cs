/*
 * Saves a sprinkler's water level and optional battery, and applies them to a live sprinkler on
 * load. The constructor records the water amount only when it is positive and records a battery
 * only when the slot is filled. RestoreSprinkler applies each value only when it was recorded. The
 * serialization constructor accepts either a nested battery record or a plain battery-uses
 * integer.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 649
[Serializable]
public class RGD_Sprinkler : SerializableBehaviour
{
    public RGD_Battery RGDBattery;
    public float waterTankAmount;
    public uint sprinklerObjectIndex;

    public RGD_Sprinkler(Sprinkler sprinkler)
    {
        // A tank at 0 is stored as -1. For example, 0 is saved as -1, and RestoreSprinkler then
        // leaves the tank unchanged.
        waterTankAmount = sprinkler.waterTank.CurrentTankAmount > 0 ? sprinkler.waterTank.CurrentTankAmount : -1;
        // An empty battery slot is stored as null, so nothing is restored into the battery.
        RGDBattery = !sprinkler.battery.BatterySlotIsEmpty ? new RGD_Battery(sprinkler.battery) : null;
        sprinklerObjectIndex = sprinkler.ObjectIndex;
    }

    public void RestoreSprinkler(Sprinkler sprinkler)
    {
        if (sprinkler == null)
        {
            return;
        }

        if (RGDBattery != null)
        {
            RGDBattery.RestoreBattery(sprinkler.battery);
        }

        // Only positive amounts are applied, which matches the -1 written for an empty tank.
        if (waterTankAmount > 0)
        {
            sprinkler.waterTank.SetTankAmount(this.waterTankAmount);
        }
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // Only the "RGDBattery" key is written here. "BatteryUses" is read below but never written
        // by this method.
        info.AddValue("RGDBattery", RGDBattery);
        info.AddValue("WaterTankAmount", waterTankAmount);
        info.AddValue("SprinklerObjectIndex", sprinklerObjectIndex);
    }

    public RGD_Sprinkler(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                // Builds a battery record from a single int. If an "RGDBattery" entry comes later
                // in the enumeration, it replaces this one.
                case "BatteryUses":
                    RGDBattery = new RGD_Battery(e.Value.ObjToValue<int>());
                    break;
                case "WaterTankAmount":
                    waterTankAmount = e.Value.ObjToValue<float>();
                    break;
                case "SprinklerObjectIndex":
                    sprinklerObjectIndex = e.Value.ObjToValue<uint>();
                    break;
                case "RGDBattery":
                    RGDBattery = (RGD_Battery)e.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        RGDBattery = null;
        waterTankAmount = -1;
        sprinklerObjectIndex = 0;
    }
    #endregion
}
