/*
 * Captures a battery charger's two battery slots, its fuel tank level and its object index into a
 * serializable record, and writes them back onto a live BatteryCharger. The capturing constructor
 * and RestoreBatteryCharger form the save/load pair, while GetObjectData and the SerializationInfo
 * constructor move the same fields through key/value storage under matching names. An empty slot
 * is stored as null and an empty tank as -1, and restore skips both, so the charger keeps whatever
 * state it already has there.
 */
using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Keeps track of a BatteryCharger, its Battery slots and an objectIndex to identify it
/// </summary>
[Serializable]
public class RGD_BatteryCharger : SerializableBehaviour
{
    /// <summary>
    /// Null when the matching slot was empty at capture time; restore then leaves that slot
    /// untouched.
    /// </summary>
    public RGD_Battery RGDbatteryL, RGDbatteryR;
    public float tankAmount;

    public uint objectIndex;

    /// <summary>
    /// Constructor for BatteryCharger RGD. Collects all relevant data from the passed BatteryCharger
    /// </summary>
    /// <param name="batteryCharger">The batteryCharger for this RGD</param>
    public RGD_BatteryCharger(BatteryCharger batteryCharger)
    {
        // A level of 0 or below is stored as -1; for example an empty tank at 0 becomes -1, and
        // the tankAmount > 0 check in restore then skips SetTankAmount.
        tankAmount = batteryCharger.fuelTank.CurrentTankAmount > 0 ? batteryCharger.fuelTank.CurrentTankAmount : -1;

        RGDbatteryL = batteryCharger.batteryL.BatterySlotIsEmpty ? null : new RGD_Battery(batteryCharger.batteryL);
        RGDbatteryR = batteryCharger.batteryR.BatterySlotIsEmpty ? null : new RGD_Battery(batteryCharger.batteryR);

        objectIndex = batteryCharger.ObjectIndex;
    }

    /// <summary>
    /// Restores a BatteryCharger based on the RGD's data
    /// </summary>
    /// <param name="batteryCharger">The BatteryCharger the data will be restored to</param>
    public void RestoreBatteryCharger(BatteryCharger batteryCharger)
    {
        if (batteryCharger == null)
        {
            return;
        }
        //Restore batteries
        if (RGDbatteryL != null)
        {
            RGDbatteryL.RestoreBattery(batteryCharger.batteryL);
        }
        if (RGDbatteryR != null)
        {
            RGDbatteryR.RestoreBattery(batteryCharger.batteryR);
        }
        //Restore fueltank
        if (tankAmount > 0)
        {
            batteryCharger.fuelTank.SetTankAmount(tankAmount);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RGDBatteryL", RGDbatteryL);
        info.AddValue("RGDBatteryR", RGDbatteryR);
        info.AddValue("TankAmount", tankAmount);
        info.AddValue("ObjectIndex", objectIndex);
    }

    /// <summary>
    /// Keys are matched by name in whatever order they arrive and unknown keys are ignored; if both
    /// a BatteryUses key and an RGDBattery key for the same side are present, the later one wins.
    /// </summary>
    public RGD_BatteryCharger(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                //Fallback for old RGD
                case "BatteryUsesL":
                    // Builds a battery record from a plain int count instead of a stored
                    // RGD_Battery.
                    RGDbatteryL = new RGD_Battery(Helper.ObjToValue<int>(current.Value));
                    break;
                case "BatteryUsesR":
                    RGDbatteryR = new RGD_Battery(Helper.ObjToValue<int>(current.Value));
                    break;
                
                case "TankAmount":
                    tankAmount = Helper.ObjToValue<float>(current.Value);
                    break;
                case "ObjectIndex":
                    objectIndex = Helper.ObjToValue<uint>(current.Value);
                    break;
                case "RGDBatteryL":
                    RGDbatteryL = (RGD_Battery)current.Value;
                    break;
                case "RGDBatteryR":
                    RGDbatteryR = (RGD_Battery)current.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        RGDbatteryL = RGDbatteryR = null;
        // -1 is the same no-fuel marker the capturing constructor uses, so a record with no
        // TankAmount key restores no fuel.
        tankAmount = -1;
        objectIndex = 0;
    }
}
