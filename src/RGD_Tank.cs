/*
 * Saves a single tank amount and writes it back into a live Tank on load, with "TankValue" as its
 * only serialized entry.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

#pragma warning disable 649
[Serializable]
public class RGD_Tank : SerializableBehaviour
{
    public float tankValue;

    public RGD_Tank(Tank tank)
    {
        // The amount is copied as is, including 0, unlike the sprinkler record, which turns 0 into
        // -1.
        tankValue = tank.CurrentTankAmount;
    }

    public void RestoreTank(Tank tank)
    {
        // A null tank is logged and skipped, and the saved value is not applied.
        if (tank == null)
        {
            Debug.Log("Attempted to load in tank, but it was null");
            return;
        }

        tank.SetTankAmount(tankValue);
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("TankValue", tankValue);
    }

    public RGD_Tank(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "TankValue":
                    tankValue = e.Value.ObjToValue<float>();
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        tankValue = 0;
    }
    #endregion
}
