/*
 * Holds a snowmobile's saved position, rotation, two object indices and its seat records. Position
 * and rotation are stored as six separate floats, and two Vector3 properties pack and unpack them.
 * GetObjectData writes every field under its own key, and the serialization constructor matches
 * entries by name to fill the fields back in.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

#pragma warning disable 649
[Serializable]
public class RGD_Snowmobile : SerializableBehaviour
{
    /// <summary>
    /// Each vector component is kept as its own float field and saved as its own entry.
    /// </summary>
    public float PositionX;
    public float PositionY;
    public float PositionZ;
    public float RotationX;
    public float RotationY;
    public float RotationZ;
    public int mobileObjectIndex;
    public int mobileBehaviourIndex;

    public RGD_SnowmobileSeat[] rgdSeats;

    /// <summary>
    /// Vector3 is a struct, so the getter returns a new copy. Changing a component of the returned
    /// value does not change these fields. Assign a whole vector to update them.
    /// </summary>
    public Vector3 Position
    {
        get => new Vector3(PositionX, PositionY, PositionZ);
        set
        {
            PositionX = value.x;
            PositionY = value.y;
            PositionZ = value.z;
        }
    }

    public Vector3 Rotation
    {
        get => new Vector3(RotationX, RotationY, RotationZ);
        set
        {
            RotationX = value.x;
            RotationY = value.y;
            RotationZ = value.z;
        }
    }

    /// <summary>
    /// Leaves every field at its type default, so both indices start at 0 here and not at -1 as
    /// they do in SetDefaults.
    /// </summary>
    public RGD_Snowmobile()
    {
    }


    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("PositionX", PositionX);
        info.AddValue("PositionY", PositionY);
        info.AddValue("PositionZ", PositionZ);
        info.AddValue("RotationX", RotationX);
        info.AddValue("RotationY", RotationY);
        info.AddValue("RotationZ", RotationZ);
        info.AddValue("MobileObjectIndex", mobileObjectIndex);
        info.AddValue("MobileBehaviourIndex", mobileBehaviourIndex);
        // The seat array is written as a single entry. Each RGD_SnowmobileSeat inside it writes
        // its own fields.
        info.AddValue("Seats", rgdSeats);
    }

    public RGD_Snowmobile(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "PositionX":
                    PositionX = e.Value.ObjToValue<float>();
                    break;
                case "PositionY":
                    PositionY = e.Value.ObjToValue<float>();
                    break;
                case "PositionZ":
                    PositionZ = e.Value.ObjToValue<float>();
                    break;
                case "RotationX":
                    RotationX = e.Value.ObjToValue<float>();
                    break;
                case "RotationY":
                    RotationY = e.Value.ObjToValue<float>();
                    break;
                case "RotationZ":
                    RotationZ = e.Value.ObjToValue<float>();
                    break;
                case "MobileObjectIndex":
                    mobileObjectIndex = e.Value.ObjToValue<int>();
                    break;
                case "MobileBehaviourIndex":
                    mobileBehaviourIndex = e.Value.ObjToValue<int>();
                    break;
                case "Seats":
                    // This is a direct cast, so an entry holding anything other than an
                    // RGD_SnowmobileSeat array throws InvalidCastException.
                    rgdSeats = (RGD_SnowmobileSeat[])e.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        Position = Vector3.zero;
        Rotation = Vector3.zero;
        // Both indices default to -1 here, not 0.
        mobileBehaviourIndex = -1;
        mobileObjectIndex = -1;
        rgdSeats = null;
    }
    #endregion
}
