/*
 * Wraps a TradingPost component's state in a nested RGD_TradingPost record and puts it back during
 * landmark item restore. The nested record is null when the landmark item had no TradingPost at
 * save time, and a null record skips the trading post part of the restore. The record travels as
 * one serialized entry named "TradingPost".
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_LandmarkItem_TradingPost : RGD_LandmarkItem
{
    public RGD_TradingPost rgdTradingPost;

    public RGD_LandmarkItem_TradingPost(LandmarkItem landmarkItem) : base(landmarkItem)
    {
        TradingPost tradingPost = landmarkItem.GetComponent<TradingPost>();

        // Null marks "no trading post on this item" for both saving and restoring.
        if (tradingPost != null)
        {
            rgdTradingPost = new RGD_TradingPost(tradingPost);
        }
        else
        {
            rgdTradingPost = null;
        }
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);

        // With a null record only the base landmark item state is restored.
        if (rgdTradingPost != null)
        {
            rgdTradingPost.Restore(landmarkItem.GetComponent<TradingPost>());
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("TradingPost", rgdTradingPost);
    }

    public RGD_LandmarkItem_TradingPost(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "TradingPost":
                    // A direct cast, so the stored value has to be an RGD_TradingPost or null.
                    rgdTradingPost = (RGD_TradingPost)entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        rgdTradingPost = null;
    }
}
