/*
 * Holds the saved state of a claw challenge: the liftable objects with their positions, the index
 * of the lifted one, and the claw's slot coordinates. Writing and reading go through four named
 * keys. Restoring hands the whole record to the ClawChallenge component on the same object, which
 * applies it. RGD_ClawChallengeLiftableObject stores each object's local position as whole
 * hundredths in three ints, so it serializes as plain integers.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_ClawChallenge : RGD_LandmarkItem
{
    public RGD_ClawChallengeLiftableObject[] rgdLiftableObjects;
    public int liftedUniqueIndex;
    public int clawSlotIndexX;
    public int clawSlotIndexZ;
	
    #region Constructor & serialization
    public RGD_LandmarkItem_ClawChallenge(LandmarkItem landmarkItem) : base(landmarkItem)
    {
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        // The component is looked up on the item's own object. If it is absent, the error is
        // logged and the claw state is not applied, although the base state already was.
        ClawChallenge clawChallengeScript = landmarkItem.GetComponent<ClawChallenge>();
        if (clawChallengeScript != null)
        {
            clawChallengeScript.RestoreRGDSave(this);
        }
        else
        {
            Debug.LogError("Can't restore RGD_LandmarkItem_ClawChallenge, could not find script next to landmarkitem");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Objects", (object) rgdLiftableObjects);
        info.AddValue("LiftableIndex", liftedUniqueIndex);
        info.AddValue("ClawSlotIndexX", clawSlotIndexX);
        info.AddValue("ClawSlotIndexZ", clawSlotIndexZ);
    }

    public RGD_LandmarkItem_ClawChallenge(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "Objects":
                    rgdLiftableObjects = (RGD_ClawChallengeLiftableObject[]) entry.Value;
                    break;

                case "LiftableIndex":
                    liftedUniqueIndex = Helper.ObjToValue<int>(entry.Value);
                    break;

                case "ClawSlotIndexX":
                    clawSlotIndexX = Helper.ObjToValue<int>(entry.Value);
                    break;

                case "ClawSlotIndexZ":
                    clawSlotIndexZ = Helper.ObjToValue<int>(entry.Value);
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdLiftableObjects = null;
        // Indices start at -1 rather than 0, so a defaulted record can be told apart from one
        // pointing at the first slot or object.
        liftedUniqueIndex = -1;
        clawSlotIndexX = clawSlotIndexZ = -1;
    }
}

[Serializable]
public class RGD_ClawChallengeLiftableObject : SerializableBehaviour
{
    public int uniqueIndex;
    public int x;
    public int y;
    public int z;
    /// <summary>
    /// Converts between the Vector3 and the stored hundredths. Setting 1.237 gives x = 123, which
    /// reads back as 1.23, so precision is two decimals. The cast truncates toward zero, so -0.019
    /// becomes -1. Magnitudes above about 21.4 million units do not fit in an int.
    /// </summary>
    public Vector3 LocalPosition
    {
        get
        {
            return new Vector3(x / 100f, y / 100f, z / 100f);
        }

        set
        {
            x = (int) (value.x * 100f);
            y = (int) (value.y * 100f);
            z = (int) (value.z * 100f);
        }
    }

    #region Constructors & serialization
    /// <summary>
    /// Assigns through LocalPosition, so the position is converted to hundredths at once.
    /// </summary>
    public RGD_ClawChallengeLiftableObject(int uniqueIndex, Vector3 localPosition)
    {
        this.uniqueIndex = uniqueIndex;
        LocalPosition = localPosition;
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // These keys must match the cases in the serialization constructor below. Renaming one
        // leaves that field at its prior value when reading data written under the old name.
        info.AddValue("X", x);
        info.AddValue("Y", y);
        info.AddValue("Z", z);
        info.AddValue("Index", uniqueIndex);
    }

    public RGD_ClawChallengeLiftableObject(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "X":
                    x = Helper.ObjToValue<int>(entry.Value);
                    break;

                case "Y":
                    y = Helper.ObjToValue<int>(entry.Value);
                    break;

                case "Z":
                    z = Helper.ObjToValue<int>(entry.Value);
                    break;

                case "Index":
                    uniqueIndex = Helper.ObjToValue<int>(entry.Value);
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        uniqueIndex = -1;
        x = y = z = 0;
    }
}
