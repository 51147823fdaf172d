using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;

/// <summary>
/// RGD based on BeeHive
/// </summary>
[Serializable]
public class RGD_Block_BeeHive : RGD_Block
{
    /// <summary>
    /// Constructor for Beehive RGD. Collects all relevant data from the passed Beehive
    /// </summary>
    /// <param name="type">The type of the RGD</param>
    /// <param name="block">The block thats a Beehive</param>
    /// <param name="beeHive">The beehive for this RGD</param>
    public RGD_Block_BeeHive(RGDType type, Block block, BeeHive beeHive) : base(type, block)
    {
        this.rgdBeeHive = new RGD_BeeHive(beeHive);
        this.productionTimer = (int)beeHive.productionTimer.GetProgress();
    }

    public void RestoreBeehive(BeeHive beehive)
    {
        beehive.productionTimer.SetProgress(productionTimer);
        rgdBeeHive.RestoreBeeHive(beehive);
    }


    public RGD_BeeHive rgdBeeHive;
    public int productionTimer;

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("RGDBeeHive", rgdBeeHive);
        info.AddValue("ProductionTimer", productionTimer);
    }
    public RGD_Block_BeeHive(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "RGDBeeHive":
                    rgdBeeHive = (RGD_BeeHive)current.Value;
                    break;
                case "ProductionTimer":
                    productionTimer = Helper.ObjToValue<int>(current.Value);
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        rgdBeeHive = null;
        productionTimer = 0;
    }
}
