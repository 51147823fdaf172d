/*
 * Saves the object index of a networked behaviour and reapplies it on restore. RestoreIDBehaviour
 * registers a MonoBehaviour_ID_Network with NetworkIDManager. RestoreBehaviour gives a
 * MonoBehaviour_Network a fresh behaviour index and registers it with NetworkUpdateManager. An
 * index of -1 means no saved index, and a new unique object index is taken from SaveAndLoad
 * instead.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_NetworkBehaviour : RGD
{
    /// <summary>
    /// The index is held as int so that -1 can mark "assign a new index".
    /// </summary>
    public int objectIndex;

    public RGD_NetworkBehaviour(RGDType type, MonoBehaviour_Network behaviour) : base(type, RGDSortingOrder.NetworkBehaviour)
    {
        // The uint index is cast to int. For example 4294967295 becomes -1 and would be treated as
        // unsaved on restore.
        this.objectIndex = (int)behaviour.ObjectIndex;
    }

    public RGD_NetworkBehaviour(RGDType type, MonoBehaviour_ID_Network IDbehaviour) : base(type, RGDSortingOrder.NetworkBehaviour)
    {
        this.objectIndex = (int)IDbehaviour.ObjectIndex;
    }

    public void RestoreIDBehaviour(MonoBehaviour_ID_Network IDbehaviour)
    {
        if (IDbehaviour == null)
            return;

        // A saved index is cast back to uint, so an int of 42 restores as 42.
        if (this.objectIndex == -1)
            IDbehaviour.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
        else
            IDbehaviour.ObjectIndex = (uint)this.objectIndex;

        // Registration happens after the index is set, so the ID is added under its final index.
        NetworkIDManager.AddNetworkID(IDbehaviour);
    }

    public void RestoreBehaviour(MonoBehaviour_Network behaviour)
    {
        if (behaviour == null)
            return;

        if (this.objectIndex == -1)
            behaviour.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
        else
            behaviour.ObjectIndex = (uint)this.objectIndex;

        // Behaviour indices are not saved; each restore draws a new one before the behaviour is
        // added.
        behaviour.BehaviourIndex = NetworkUpdateManager.GetUniqueBehaviourIndex();
        NetworkUpdateManager.AddBehaviour(behaviour);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("ObjectIndex", this.objectIndex);
    }

    public RGD_NetworkBehaviour(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "ObjectIndex":
                    // Older data may hold the index as uint and newer as int, and GetIndex accepts
                    // both.
                    this.objectIndex = GetIndex(entry.Value);
                    break;
            }
        }
    }

    /// <summary>
    /// A uint of 7 or an int of 7 gives 7; any other boxed type gives -1, which restore treats as
    /// "assign a new index".
    /// </summary>
    private int GetIndex(System.Object value)
    {
        Type type = value.GetType();

        if (type == typeof(uint))
        {
            uint id = (uint)value;
            return (int)id;
        }
        else if (type == typeof(int))
        {
            return (int)value;
        }

        return -1;
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        this.objectIndex = -1;
    }
}
