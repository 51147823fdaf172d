/*
 * Saves a treasure point by holding an RGD_TreasurePoint_Networked record that contains the actual
 * data. Both restore methods pass straight through to that record, so the record's type decides
 * which overrides run. Only that record is serialized, as "RGDNetData".
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

#pragma warning disable 649
[Serializable]
public class RGD_TreasurePoint : RGD
{
    public RGD_TreasurePoint_Networked rgdNetData;

    public RGD_TreasurePoint(RGDType type, RGDSortingOrder sortingOrder, TreasurePoint treasurePoint) : base(type, sortingOrder)
    {
        // A null treasure point leaves rgdNetData null. The landmark subclass passes null here and
        // then sets its own record.
        if (treasurePoint != null)
        {
            rgdNetData = new RGD_TreasurePoint_Networked(treasurePoint);
        }
    }

    public virtual TreasurePoint CreateAndRestoreTreasurePoint(TreasurePointManager treasurePointManager)
    {
        // rgdNetData must be set before this is called.
        return rgdNetData.RestoreTreasurePoint(treasurePointManager);
    }

    public virtual TreasurePoint RestoreTreasurePoint(TreasurePoint tp)
    {
        return rgdNetData.RestoreTreasurePoint(tp);
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RGDNetData", rgdNetData);
    }

    public RGD_TreasurePoint(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "RGDNetData":
                    // Entries with other names are ignored. The landmark subclass reads this same
                    // entry again as its own type.
                    rgdNetData = e.Value.ObjToValue<RGD_TreasurePoint_Networked>();
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdNetData = null;
    }
    #endregion
}
