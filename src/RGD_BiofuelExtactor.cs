/*
 * Extends the extractor record with a snapshot of a biofuel extractor's honey tank, restoring the
 * base extractor state first and the honey tank second. Serialization adds one key, HoneyTank, on
 * top of whatever the base record writes and reads.
 */
using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Keeps track of a biofuel extractors fueltank
/// </summary>
[Serializable]
public class RGD_BiofuelExtactor : RGD_Extractor
{
    /// <summary>
    /// Holds its own RGD_Tank snapshot, taken from the extractor's honeyTank when the capturing
    /// constructor runs.
    /// </summary>
    [SerializeField]
    private RGD_Tank honeyTank;

    /// <summary>
    /// Constructor for BioFuelExtractor RGD. Collects all relevant data from the passed BioFuelExtractor
    /// </summary>
    /// <param name="bioFuelCreator">The BioFuelCreator for this RGD</param>
    public RGD_BiofuelExtactor(Placeable_BiofuelExtractor bioFuelCreator) : base(bioFuelCreator)
    {
        this.honeyTank = new RGD_Tank(bioFuelCreator.honeyTank);
    }

    public override void RestoreExtractor(Placeable_Extractor bioFuelCreator)
    {
        // A target that is not a Placeable_BiofuelExtractor gives null here, so neither the base
        // extractor state nor the honey tank is restored, and only a log line is written.
        Placeable_BiofuelExtractor bioFuelCreatorAsBioFuel = bioFuelCreator as Placeable_BiofuelExtractor;
        if (bioFuelCreatorAsBioFuel == null)
        {
            Debug.Log("Attempted to load in bioFuelCreator, but it was null");
            return;
        }

        base.RestoreExtractor(bioFuelCreatorAsBioFuel);
        this.honeyTank.RestoreTank(bioFuelCreatorAsBioFuel.honeyTank);
    }


    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("HoneyTank", honeyTank);
    }

    public RGD_BiofuelExtactor(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "HoneyTank":
                    // Converts the stored object through ObjToValue rather than a direct cast.
                    honeyTank = Helper.ObjToValue<RGD_Tank>(current.Value);
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        honeyTank = null;
    }
}
