/*
 * Restores a treasure point that is attached to a landmark. It stores a landmark-specific
 * networked record in the base field. On load it finds the landmark by its unique index, creates
 * the treasure point under that landmark's transform, applies the saved dig and detector state,
 * and links the point to the landmark. It returns null, and in some cases logs a message, when any
 * step fails.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

#pragma warning disable 649
[Serializable]
public class RGD_TreasurePoint_Landmark : RGD_TreasurePoint
{
    /// <summary>
    /// Passing null to the base constructor means no plain networked record is created before the
    /// landmark one is assigned.
    /// </summary>
    public RGD_TreasurePoint_Landmark(RGDType type, RGDSortingOrder sortingOrder, uint landmarkObjectIndex, TreasurePoint_Landmark treasurePoint)
        : base(type, sortingOrder, null)
    {
        rgdNetData = new RGD_TreasurePoint_Landmark_Networked(landmarkObjectIndex, treasurePoint);
    }


    /// <summary>
    /// Returns null if there is no record, if the record is not the landmark type, if no landmark
    /// matches, or if the created point is not a TreasurePoint_Landmark.
    /// </summary>
    public override TreasurePoint CreateAndRestoreTreasurePoint(TreasurePointManager treasurePointManager)
    {
        if (rgdNetData == null)
        {
            return null;
        }

        RGD_TreasurePoint_Landmark_Networked landmarkNetData = rgdNetData as RGD_TreasurePoint_Landmark_Networked;

        if (landmarkNetData == null)
        {
            return null;
        }

        // Takes the first landmark whose uniqueLandmarkIndex matches.
        Landmark landmarkForThisTP = WorldManager.AllLandmarks.Find(l => l.uniqueLandmarkIndex == landmarkNetData.uniqueLandmarkIndex);

        if (landmarkForThisTP != null)
        {
            TreasurePoint tpGameObj = treasurePointManager.AddTreasurePoint(landmarkNetData.tpObjectIndex, landmarkNetData.tpPickupObjectIndex,
                landmarkForThisTP.transform, landmarkNetData.position, landmarkNetData.uniqueTreasureIndex);

            // Passes to the networked record's TreasurePoint overload, which sets the detector
            // flag and the excavation progress.
            RestoreTreasurePoint(tpGameObj);

            TreasurePoint_Landmark landmarkTP = tpGameObj as TreasurePoint_Landmark;

            if (landmarkTP != null)
            {
                landmarkTP.connectedLandmark = landmarkForThisTP;
                return landmarkTP;
            }
            else
            {
                Debug.Log("was unable to successfully cast treasurepoint to treasurepoint landmark in restore");
            }
        }
        else
        {
            Debug.Log("Landmark was null in restoreTreasurePointLandmark");
        }

        return null;
    }

    #region Serialization Overrides

    /// <summary>
    /// Writes nothing extra, because the base already writes "RGDNetData".
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
    }

    public RGD_TreasurePoint_Landmark(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                // Reads the same entry the base constructor read and assigns it again as the
                // landmark type, replacing the value set there.
                case "RGDNetData":
                    rgdNetData = e.Value.ObjToValue<RGD_TreasurePoint_Landmark_Networked>();
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
    }

    #endregion
}
