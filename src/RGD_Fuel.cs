/*
 * Captures a Fuel component's count and timer into serializable fields and later writes them back
 * into a Fuel. The deserializing constructor assigns fields by entry name, and a value of -1 in
 * either field means "nothing stored", which RestoreFuel checks before applying that field.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Fuel : SerializableBehaviour
{
    public int fuelCount;
    public float fuelTimer;

    public RGD_Fuel(Fuel fuel): base()
    {
        this.fuelCount = fuel.GetFuelCount();
        this.fuelTimer = fuel.GetTimer();
    }

    public void RestoreFuel(Fuel fuel)
    {
        // A count of -1 means no count was recorded, so AddFuel is not called at all.
        if (fuelCount != -1)
        {
            fuel.AddFuel(fuelCount);
        }
        // The timer uses the same -1 marker, so ForceSetTimer is called only when a real value was
        // stored.
        if (fuelTimer != -1)
        {
            fuel.ForceSetTimer(fuelTimer);
        }
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("FuelCount", fuelCount);
        info.AddValue("FuelTimer", fuelTimer);
    }

    public RGD_Fuel(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                case "FuelCount":
                    fuelCount = (int)current.Value;
                    break;
                case "FuelTimer":
                    fuelTimer = (float)current.Value;
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // These are the -1 markers that RestoreFuel tests for.
        fuelTimer = -1;
        fuelCount = -1;
    }
}
