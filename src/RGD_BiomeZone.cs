/*
 * Records a biome zone's world position, zone identifier and radius so they can be written to and
 * read back from key/value serialization storage; it only holds data and has no restore method of
 * its own.
 */
using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;


[Serializable]
public class RGD_BiomeZone : SerializableBehaviour
{
    /// <summary>
    /// Copied from biomeZone.position into a SerializableVector3, the form written under the
    /// WorldPosition key.
    /// </summary>
    public SerializableVector3 worldPosition;
    public BiomeZone.BiomeZoneIdentifier biomeZoneID;
    public float radius;

    public RGD_BiomeZone(BiomeZone biomeZone)
    {
        this.worldPosition = new SerializableVector3(biomeZone.position);
        this.biomeZoneID = biomeZone.zoneID;
        this.radius = biomeZone.radius;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("WorldPosition", worldPosition);
        info.AddValue("BiomeZoneID", biomeZoneID);
        info.AddValue("Radius", radius);
    }

    /// <summary>
    /// Reads the three keys written by GetObjectData in any order; keys that do not match are
    /// ignored.
    /// </summary>
    public RGD_BiomeZone(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "WorldPosition":
                    worldPosition = Helper.ObjToValue<SerializableVector3>(current.Value);
                    break;
                case "BiomeZoneID":
                    biomeZoneID = Helper.ObjToValue<BiomeZone.BiomeZoneIdentifier>(current.Value);
                    break;
                case "Radius":
                    radius = Helper.ObjToValue<float>(current.Value);
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Defaults describe an empty zone: no position, BIOME_NONE and a radius of 0.
        worldPosition = null;
        biomeZoneID = BiomeZone.BiomeZoneIdentifier.BIOME_NONE;
        radius = 0;
    }
}
