/*
 * Adds an electric stand's battery to the cooking stand record. RestoreStand runs the base restore
 * for fuel and slots first, then, if a battery was saved and the stand is electric with a battery
 * component, restores that battery.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Cookingstand_Smelter_Electric : RGD_CookingStand
{
    public RGD_Battery rgdBattery;

    public RGD_Cookingstand_Smelter_Electric(RGDType type, Block_CookingStand stand) : base(type, stand)
    {
        if (stand)
        {
            Battery battery = (stand as Block_CookingStand_Electric).battery;
            if (battery != null)
            {
                // An empty battery slot is saved as null, so no battery is restored later.
                rgdBattery = battery.BatterySlotIsEmpty ? null : new RGD_Battery(battery);
            }
        }

    }
    
    public override void RestoreStand(Block_CookingStand stand)
    {
        base.RestoreStand(stand);
        // Nothing saved means the stand's battery is left as it is.
        if (rgdBattery == null)
            return;

        if (stand)
        {
            // The cast yields null for a stand that is not electric, which skips the battery
            // restore.
            Block_CookingStand_Electric electrigStand = stand as Block_CookingStand_Electric;
            if (electrigStand != null && electrigStand.battery != null)
            {
                Battery battery = electrigStand.battery;
                if (battery)
                {
                    rgdBattery.RestoreBattery(battery);
                }
            }
        }
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RGDBattery", rgdBattery);
    }

    public RGD_Cookingstand_Smelter_Electric(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Reads only the battery entry; the base constructors read the stand's keys.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "RGDBattery":
                    rgdBattery = (RGD_Battery) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdBattery = null;
    }
}
