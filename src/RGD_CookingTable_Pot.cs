/*
 * Extends the cooking pot record with the pot's fuel, written and read under the Fuel key
 * alongside the base keys.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_CookingTable_Pot : RGD_CookingPot
{
    public RGD_Fuel rgdFuel;

    public RGD_CookingTable_Pot(CookingTable_Pot cookingPot) : base(cookingPot)
    {
        // The fuel record is created unconditionally from cookingPot.Fuel on every save.
        rgdFuel = new RGD_Fuel(cookingPot.Fuel);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Fuel", rgdFuel);
    }

    public RGD_CookingTable_Pot(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Only the Fuel entry is picked out here; the base constructor handled the rest.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "Fuel":
                    rgdFuel = (RGD_Fuel) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }
    
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdFuel = null;
    }
}
