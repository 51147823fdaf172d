/*
 * Saves an extractor's processing tank, output tank and object index, and restores both tanks onto
 * a given extractor. The serialization keys differ from the field names, so GetObjectData and the
 * deserialization constructor must keep using the same key strings for existing saves to load.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_Extractor : SerializableBehaviour
{
    public uint objectIndex;
    public RGD_Tank processTank;
    public RGD_Tank outputTank;

    public RGD_Extractor(Placeable_Extractor extractor)
    {
        // Each tank is wrapped in its own RGD_Tank record.
        processTank = new RGD_Tank(extractor.processingTank);
        outputTank = new RGD_Tank(extractor.outputTank);
        objectIndex = extractor.ObjectIndex;
    }

    /// <summary>
    /// Virtual so subclasses can restore extra parts; the object index is not applied here.
    /// </summary>
    public virtual void RestoreExtractor(Placeable_Extractor extractor)
    {
        processTank.RestoreTank(extractor.processingTank);
        outputTank.RestoreTank(extractor.outputTank);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // The processing tank goes under CompostTank and the output tank under BioFuelOutputTank.
        info.AddValue("CompostTank", processTank);
        info.AddValue("BioFuelOutputTank", outputTank);
        info.AddValue("BioFuelCreatorObjectIndex", objectIndex);
    }

    public RGD_Extractor(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "CompostTank":
                    processTank = Helper.ObjToValue<RGD_Tank>(entry.Value);
                    break;
                case "BioFuelOutputTank":
                    outputTank = Helper.ObjToValue<RGD_Tank>(entry.Value);
                    break;
                case "BioFuelCreatorObjectIndex":
                    objectIndex = Helper.ObjToValue<uint>(entry.Value);
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        processTank = null;
        outputTank = null;
        objectIndex = 0;
    }
}
