/*
 * Adds the wheel's target Z rotation to the saved block data, saving and loading it under
 * "CurrentRotation".
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 649
[Serializable]
public class RGD_SteeringWheel : RGD_Block
{
    public float currentRotation;

    /// <summary>
    /// The base block record is built from the Block component on the same GameObject as the wheel.
    /// </summary>
    public RGD_SteeringWheel(RGDType type, SteeringWheel steeringWheel) : base(type, steeringWheel.GetComponent<Block>())
    {
        // Stores targetLocalEulerZ, the wheel's target angle, not its current angle.
        currentRotation = steeringWheel.targetLocalEulerZ;
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("CurrentRotation", currentRotation);
    }

    public RGD_SteeringWheel(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "CurrentRotation":
                    currentRotation = e.Value.ObjToValue<float>();
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        currentRotation = 0;
    }
    #endregion
}
