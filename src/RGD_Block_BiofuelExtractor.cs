using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;

/// <summary>
/// Parsable to RGD, An RGD for a biofuel extractor
/// </summary>
[Serializable]
public class RGD_Block_BiofuelExtractor : RGD_Block
{
    /// <summary>
    /// Constructor for BiofuelExtactor RGD. Collects all relevant data from the passed BiofuelExtactor
    /// </summary>
    /// <param name="bioFuelCreator">The BioFuelCreator for this RGD</param>
    public RGD_Block_BiofuelExtractor(Placeable_BiofuelExtractor bioFuelCreator) : base(RGDType.Block_BioFuelCreator, bioFuelCreator.GetComponent<Block>())
    {
        this.rgdBioFuelCreator = new RGD_BiofuelExtactor(bioFuelCreator);
    }

    public RGD_BiofuelExtactor rgdBioFuelCreator;

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("BioFuelCreator", rgdBioFuelCreator);
    }

    public RGD_Block_BiofuelExtractor(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "BioFuelCreator":
                    this.rgdBioFuelCreator = Helper.ObjToValue<RGD_BiofuelExtactor>(current.Value);
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        this.rgdBioFuelCreator = null;
    }
}
