/*
 * Persists a mesh path connection as the object indices of its two MeshPathBase ends plus its
 * slack. Restore looks both ends up through NetworkIDManager and asks MeshPath to create the
 * connection. GetMeshPathConnection uses the same lookup to find an existing one. The bases
 * therefore have to be registered with NetworkIDManager before either call can succeed.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_MeshPath : SerializableBehaviour
{
    /// <summary>
    /// Object index 0 is the default and is treated by Restore as "no base".
    /// </summary>
    public uint baseAObjectIndex;
    public uint baseBObjectIndex;
    public float slack;

    public RGD_MeshPath(MeshPathConnection ziplineConnection)
    {
        this.baseAObjectIndex = ziplineConnection.baseA.ObjectIndex;
        this.baseBObjectIndex = ziplineConnection.baseB.ObjectIndex;

        // Slack comes from the connection's path as it currently hangs.
        this.slack = ziplineConnection.path.currentSlack;
    }

    public RGD_MeshPath(MeshPathBase baseA, MeshPathBase baseB, float slack)
    {
        this.baseAObjectIndex = baseA.ObjectIndex;
        this.baseBObjectIndex = baseB.ObjectIndex;

        this.slack = slack;
    }

    public bool Restore(bool replicating)
    {
        // Both indices must be nonzero; a record with either left at 0 returns false without any
        // lookup.
        if (this.baseAObjectIndex > 0 && this.baseBObjectIndex > 0)
        {
            MeshPathBase baseA = NetworkIDManager.GetNetworkIDFromObjectIndex<MeshPathBase>(this.baseAObjectIndex);
            MeshPathBase baseB = NetworkIDManager.GetNetworkIDFromObjectIndex<MeshPathBase>(this.baseBObjectIndex);

            // Either end not found yields false.
            if (baseA != null && baseB != null)
            {
                // The result is whatever CreateMeshPath reports, with the replicating flag passed
                // through unchanged.
                return MeshPath.CreateMeshPath(baseA, baseB, this.slack, replicating);
            }
        }

        return false;
    }

    public MeshPathConnection GetMeshPathConnection()
    {
        // This method does not screen out zero indices the way Restore does. It returns null when
        // either base cannot be found.
        MeshPathBase baseA = NetworkIDManager.GetNetworkIDFromObjectIndex<MeshPathBase>(this.baseAObjectIndex);
        MeshPathBase baseB = NetworkIDManager.GetNetworkIDFromObjectIndex<MeshPathBase>(this.baseBObjectIndex);

        return (baseA != null && baseB != null) ? MeshPath.GetConnection(baseA, baseB) : null;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("BaseAObjectIndex", this.baseAObjectIndex);
        info.AddValue("BaseBObjectIndex", this.baseBObjectIndex);
        info.AddValue("Slack", this.slack);
    }

    public RGD_MeshPath(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "BaseAObjectIndex":
                    // Helper.ObjToValue converts the stored object to the field's type rather than
                    // unboxing it directly.
                    this.baseAObjectIndex = Helper.ObjToValue<uint>(entry.Value);
                    break;
                case "BaseBObjectIndex":
                    this.baseBObjectIndex = Helper.ObjToValue<uint>(entry.Value);
                    break;
                case "Slack":
                    this.slack = Helper.ObjToValue<float>(entry.Value);
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        this.baseAObjectIndex = this.baseBObjectIndex = 0;
        // Slack defaults to -0.5 and both indices to 0.
        this.slack = -0.5f;
    }
}
