/*
 * Extends the cooking pot record with the juicer's battery, saved only when a battery component
 * exists and its slot holds a battery.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_CookingTable_Juicer : RGD_CookingPot
{
    public RGD_Battery rgdBattery;

    public RGD_CookingTable_Juicer(CookingTable_Juicer cookingJuicer) : base(cookingJuicer)
    {
        
        // rgdBattery stays null when the juicer, its battery component or the battery itself is
        // missing.
        if (cookingJuicer != null && cookingJuicer.battery != null)
        {
            if(cookingJuicer.battery.BatterySlotIsEmpty == false){
                rgdBattery = new RGD_Battery(cookingJuicer.battery);
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
            info.AddValue("RGDBattery", rgdBattery);
    }

    public RGD_CookingTable_Juicer(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // The base constructor has already read the shared keys; this pass picks out only the
        // battery entries.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "Battery": // OLD

                    // The old entry holds a plain integer, which is handed to RGD_Battery's
                    // integer constructor.
                    rgdBattery = new RGD_Battery(Helper.ObjToValue<int>(entry.Value));
                    break;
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
