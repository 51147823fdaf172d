/*
 * Adds a landmark index to the networked treasure-point data. This lets a load find the matching
 * landmark, create the point with that landmark's transform as its parent, apply the saved state,
 * and link the two. The index is serialized as "UniqueLandmarkIndex".
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

#pragma warning disable 649
[Serializable]
public class RGD_TreasurePoint_Landmark_Networked : RGD_TreasurePoint_Networked
{
    public uint uniqueLandmarkIndex;

    /// <summary>
    /// The landmarkObjectIndex argument is stored as uniqueLandmarkIndex, which restore compares
    /// against Landmark.uniqueLandmarkIndex.
    /// </summary>
    public RGD_TreasurePoint_Landmark_Networked(uint landmarkObjectIndex, TreasurePoint_Landmark treasurePoint) : base(treasurePoint)
    {
        uniqueLandmarkIndex = landmarkObjectIndex;
    }

    /// <summary>
    /// Returns null and logs a message if no landmark matches or if the created point is not a
    /// TreasurePoint_Landmark.
    /// </summary>
    public override TreasurePoint RestoreTreasurePoint(TreasurePointManager treasurePointManager)
    {
        Landmark landmarkForThisTP = WorldManager.AllLandmarks.Find(l => l.uniqueLandmarkIndex == uniqueLandmarkIndex);

        if (landmarkForThisTP != null)
        {
            TreasurePoint tpGameObj = treasurePointManager.AddTreasurePoint(tpObjectIndex, tpPickupObjectIndex,
                 landmarkForThisTP.transform, position, uniqueTreasureIndex);

            // The TreasurePoint overload is inherited unchanged, so it applies only the detector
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

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("UniqueLandmarkIndex", uniqueLandmarkIndex);
    }

    public RGD_TreasurePoint_Landmark_Networked(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "UniqueLandmarkIndex":
                    // Unboxing with a direct cast needs the entry to hold exactly a uint.
                    uniqueLandmarkIndex = (uint)e.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        uniqueLandmarkIndex = 999;
    }
    #endregion
}
