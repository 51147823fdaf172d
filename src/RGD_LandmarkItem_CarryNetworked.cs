/*
 * Extends the landmark item save with an RGD_CarryNetwork record built from a CarryNetworked
 * component. On restore, the base step (object index and active state) always runs first. The
 * carry data is applied afterwards only when the live item is a LandmarkItem_CarryNetworked and
 * both its carryNetworked reference and the saved record are present.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_LandmarkItem_CarryNetworked : RGD_LandmarkItem
{
    public RGD_CarryNetwork rgdCarryNetwork;

    public RGD_LandmarkItem_CarryNetworked(LandmarkItem landmarkItem, CarryNetworked carryNetworked) : base(landmarkItem)
    {
        this.rgdCarryNetwork = new RGD_CarryNetwork(carryNetworked);
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        // On a type mismatch the error is logged, but the base index and active state have already
        // been applied.
        if (landmarkItem is LandmarkItem_CarryNetworked)
        {
            LandmarkItem_CarryNetworked realLM = (landmarkItem as LandmarkItem_CarryNetworked);

            // rgdCarryNetwork is null for a record read without a "CarryNetwork" entry, and this
            // check skips it.
            if (realLM.carryNetworked != null && this.rgdCarryNetwork != null)
            {
                this.rgdCarryNetwork.RestoreCarryNetworked(realLM.carryNetworked);
            }
        }
        else
        {
            Debug.LogError("Can't restore RGD_LandmarkItem_CarryNetworked");
        }
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("CarryNetwork", rgdCarryNetwork);
    }

    public RGD_LandmarkItem_CarryNetworked(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            if (name == "CarryNetwork")
            {
                rgdCarryNetwork = (RGD_CarryNetwork)current.Value;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdCarryNetwork = null;
    }
}
