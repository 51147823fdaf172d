/*
 * Captures one landmark item: its local position as three floats, the object index of its
 * connected behaviour, and whether its GameObject was active. RestoreLandmarkItem assigns an
 * object index to the live item and reapplies the active state, and subclasses call it before
 * applying their own data.
 */
using System.Runtime.Serialization;
using UnityEngine;

// This is a very simple class to store landmarkitems.
// Doing it this way makes it so we only have to update the position/positionx once and then its applied to all the classes which inherit from this
[System.Serializable]
public class RGD_LandmarkItem : SerializableBehaviour
{
    /// <summary>
    /// Three separate floats hold the position; the LocalPosition property packs them into a
    /// Vector3 and unpacks them again.
    /// </summary>
    public float LocalPositionX;
    public float LocalPositionY;
    public float LocalPositionZ;
    public uint connectedObjectIndex;
    public bool active;

    public Vector3 LocalPosition { get => new Vector3(LocalPositionX, LocalPositionY, LocalPositionZ); set { LocalPositionX = value.x; LocalPositionY = value.y; LocalPositionZ = value.z; } }

    public RGD_LandmarkItem(LandmarkItem landmarkItem)
    {
        // With a null item the constructor returns early, so the fields keep their C# defaults:
        // position zero, index 0, and active false.
        if(landmarkItem == null)
        {
            Debug.LogWarning("Pickup was null when trying to save landmark item");
            return;
        }

        if(landmarkItem.connectedBehaviourID == null)
        {
            // Here connectedObjectIndex stays 0, which RestoreLandmarkItem on the host treats as
            // "no saved index".
            Debug.LogWarning("Pickup networkID was null when trying to save landmarkitem " + landmarkItem.name);
        }
        else
        {
            this.connectedObjectIndex = landmarkItem.connectedBehaviourID.ObjectIndex;
        }

        active = landmarkItem.gameObject.activeSelf;
        LocalPosition = landmarkItem.localLandmarkPosition;
    }

    public virtual void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        // On the host, an index of 0 means none was saved, so a fresh one is drawn from
        // SaveAndLoad, but only for an item with a connected behaviour. In every other case,
        // including a client with 0, the stored index is assigned as it is.
        if(Raft_Network.IsHost && connectedObjectIndex == 0)
        {
            if(landmarkItem.connectedBehaviourID != null)
            {
                landmarkItem.AssignIndexAndTrack(SaveAndLoad.GetUniqueObjectIndex());
            }
        }
        else
        {
            landmarkItem.AssignIndexAndTrack(connectedObjectIndex);
        }

        // Active state is applied after the index for every path, including when no index was
        // assigned.
        landmarkItem.gameObject.SetActive(active);
    }

    #region SerializationID 0
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("ObjectIndex", connectedObjectIndex);
        info.AddValue("LocalPositionX", LocalPositionX);
        info.AddValue("LocalPositionY", LocalPositionY);
        info.AddValue("LocalPositionZ", LocalPositionZ);
        info.AddValue("Active", active);
    }

    public RGD_LandmarkItem(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator info2 = info.GetEnumerator();
        while (info2.MoveNext())
        {
            SerializationEntry current = info2.Current;
            string name = current.Name;
            switch (name)
            {
                // A single "LocalPosition" entry is also accepted and assigned through the
                // property, although GetObjectData writes only the three X/Y/Z keys.
                case "LocalPosition":
                    LocalPosition = (SerializableVector3)current.Value;
                    break;
                case "LocalPositionX":
                    LocalPositionX = Helper.ObjToValue<float>(current.Value);
                    break;
                case "LocalPositionY":
                    LocalPositionY = Helper.ObjToValue<float>(current.Value);
                    break;
                case "LocalPositionZ":
                    LocalPositionZ = Helper.ObjToValue<float>(current.Value);
                    break;
                // Both "Index" and "ObjectIndex" fill connectedObjectIndex; GetObjectData writes
                // only "ObjectIndex". The unboxing cast requires a boxed uint.
                case "Index":
                case "ObjectIndex":
                    connectedObjectIndex = (uint)current.Value;
                    break;
                case "Active":
                    active = (bool)current.Value;
                    break;
            }
        }
    }
    #endregion

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        LocalPosition = Vector3.zero;
        // A record without an "Active" entry restores the item as active.
        active = true;
        connectedObjectIndex = 0;
    }
}
