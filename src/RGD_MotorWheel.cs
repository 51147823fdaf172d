/*
 * Holds the save state of a motor wheel block: whether the engine switch is on, which way it
 * rotates, and a snapshot of its fuel tank. The block data comes from the base RGD_Block record,
 * built from the Block component on the same object as the motor. The tank is stored as a nested
 * RGD_Tank under the entry "Tank".
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_MotorWheel : RGD_Block
{
    public bool isEngineTurnedOn;
    public RGD_Tank rgdTank;
    public bool isRotatingForward;

    /// <summary>
    /// The MotorWheel must have a Block component next to it for the base record.
    /// </summary>
    public RGD_MotorWheel(RGDType type, MotorWheel motor) : base(type, motor.GetComponent<Block>())
    {
        // The tank is captured as its own record at construction time.
        this.rgdTank = new RGD_Tank(motor.FuelTank);
        this.isEngineTurnedOn = motor.engineSwitchOn;
        this.isRotatingForward = motor.rotatesForward;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("IsEngineTurnedOn", this.isEngineTurnedOn);
        info.AddValue("Tank", this.rgdTank);
        info.AddValue("RotatesForward", this.isRotatingForward);
    }

    public RGD_MotorWheel(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "IsEngineTurnedOn":
                    this.isEngineTurnedOn = (bool)entry.Value;
                    break;
                case "Tank":
                    // A direct cast, so the stored value has to be an RGD_Tank or null.
                    this.rgdTank = (RGD_Tank)entry.Value;
                    break;
                case "RotatesForward":
                    this.isRotatingForward = (bool)entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // Defaults are engine off, not rotating forward, and no tank record.
        this.isEngineTurnedOn = false;
        this.rgdTank = null;
        this.isRotatingForward = false;
    }
}
