/*
 * Holds a treasure point's saved data: its local position, dig progress, detector flag, object
 * indices and unique treasure index. It can be used to create a new point through
 * TreasurePointManager or to update an existing one. RestoreTreasurePoint(TreasurePointManager)
 * creates the point and then calls the TreasurePoint overload to apply the saved state. Each field
 * is serialized under its own named key.
 */
using Sirenix.Serialization;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using UnityEngine;

#pragma warning disable 649
[Serializable]
public class RGD_TreasurePoint_Networked : SerializableBehaviour
{
    /// <summary>
    /// This is the local position, so it is relative to the point's parent transform.
    /// </summary>
    public SerializableVector3 position;
    public int excevationProgress;
    public bool isRevealedViaDetector;
    public uint tpObjectIndex;
    public uint tpPickupObjectIndex;
    public int tpParentObjectIndex;
    public int uniqueTreasureIndex;

    /// <summary>
    /// treasurePoint and its pickupNetworked must not be null, because both are dereferenced here.
    /// </summary>
    public RGD_TreasurePoint_Networked(TreasurePoint treasurePoint)
    {
        // The Vector3 is assigned straight to the SerializableVector3 field.
        position = treasurePoint.transform.localPosition;
        excevationProgress = treasurePoint.currentExcevationProgress;
        isRevealedViaDetector = treasurePoint.isRevealedViaDetector;
        tpObjectIndex = treasurePoint.ObjectIndex;
        tpPickupObjectIndex = treasurePoint.pickupNetworked.ObjectIndex;
        tpParentObjectIndex = treasurePoint.GetParentObjectIndex();
        uniqueTreasureIndex = treasurePoint.uniqueTreasureIndex;
    }


    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Position", position);
        info.AddValue("ExcevationProgress", excevationProgress);
        info.AddValue("IsRevealedViaDetector", isRevealedViaDetector);
        info.AddValue("TpObjectIndex", tpObjectIndex);
        info.AddValue("TpPickupObjectIndex", tpPickupObjectIndex);
        info.AddValue("TpParentObjectIndex", tpParentObjectIndex);
        info.AddValue("UniqueTreasureIndex", uniqueTreasureIndex);
    }

    /// <summary>
    /// The point is created with a null parent, so the saved local position is passed with no
    /// parent transform.
    /// </summary>
    public virtual TreasurePoint RestoreTreasurePoint(TreasurePointManager treasurePointManager)
    {
        TreasurePoint tpGameObj = treasurePointManager.AddTreasurePoint(tpObjectIndex, tpPickupObjectIndex, null, position, uniqueTreasureIndex);
        RestoreTreasurePoint(tpGameObj);
        return tpGameObj;
    }

    /// <summary>
    /// A null tp is returned as is, without any change.
    /// </summary>
    public virtual TreasurePoint RestoreTreasurePoint(TreasurePoint tp)
    {
        // Restore the treasure data to the treasure!

        if (tp != null)
        {
            tp.isRevealedViaDetector = isRevealedViaDetector;

            // Progress of 0 or less marks the point as not dug up. A positive value is replayed
            // instead; for example, a saved 3 calls ProgressExcevation(3, false).
            if (this.excevationProgress <= 0)
            {
                tp.SetIsDugUp(false);
            }
            else
            {
                tp.ProgressExcevation(this.excevationProgress, false);
            }
        }

        return tp;
    }

    public RGD_TreasurePoint_Networked(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "Position":
                    position = e.Value.ObjToValue<SerializableVector3>();
                    break;
                case "ExcevationProgress":
                    // Unlike the Position entry, these entries use direct unboxing casts, so each
                    // boxed value must be exactly the field's type or an InvalidCastException is
                    // thrown.
                    excevationProgress = (int)e.Value;
                    break;
                case "IsRevealedViaDetector":
                    isRevealedViaDetector = (bool)e.Value;
                    break;
                case "TpObjectIndex":
                    tpObjectIndex = (uint)e.Value;
                    break;
                case "TpPickupObjectIndex":
                    tpPickupObjectIndex = (uint)e.Value;
                    break;
                case "TpParentObjectIndex":
                    tpParentObjectIndex = (int)e.Value;
                    break;
                case "UniqueTreasureIndex":
                    uniqueTreasureIndex = (int)e.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        position = Vector3.zero;
        excevationProgress = 0;
        isRevealedViaDetector = false;
        // Both object indices are reset to 0 in a single chained assignment.
        tpObjectIndex = tpPickupObjectIndex = 0;
        uniqueTreasureIndex = 0;
    }
    #endregion
}
