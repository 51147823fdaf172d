/*
 * A treasure point tied to a landmark. It takes the landmark from its parent at initialization. It
 * uses the landmark's unique index as its parent index in spawn messages and in its saved and
 * networked records.
 */
using UnityEngine;
using Steamworks;

public class TreasurePoint_Landmark : TreasurePoint
{
    public Landmark connectedLandmark;
    /// <summary>
    /// Without a connected landmark nothing is saved, and null is returned.
    /// </summary>
    public override RGD Serialize_Save()
    {
        if (this.connectedLandmark == null)
        {
            Debug.Log("Connected landmark is null in treasurepoint landmark, save");
            return null;
        }
        return new RGD_TreasurePoint_Landmark(RGDType.TreasurePoint_Landmark, RGDSortingOrder.TreasurePoints, this.connectedLandmark.uniqueLandmarkIndex, this);
    }
    public override void Initialize(uint objectIndex, uint objectIndexPickup, Transform parent)
    {
        base.Initialize(objectIndex, objectIndexPickup, parent);
        if (parent != null)
        {
            this.connectedLandmark = parent.GetComponent<Landmark>();
        }
    }
    public override int GetParentObjectIndex()
    {
        if (this.connectedLandmark != null)
        {
            // This landmark index is what TreasurePointManager.GetParentForTreasure searches for
            // first when a client resolves the parent.
            return (int)this.connectedLandmark.uniqueLandmarkIndex;
        }
        Debug.LogError("TreasurePoint Landmark has no connectedLandmark");
        return base.GetParentObjectIndex();
    }
    public override RGD_TreasurePoint_Networked GetSave()
    {
        if (this.connectedLandmark == null)
        {
            Debug.Log("connected landmark null in getsave");
            return null;
        }
        return new RGD_TreasurePoint_Landmark_Networked(connectedLandmark.uniqueLandmarkIndex, this);
    }
}
