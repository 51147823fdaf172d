/*
 * Records a networked pickup item floating in the world: its position, rotation, the spawner and
 * spawnable it came from, its object index, pool duplicate index and network behaviour index. The
 * deserialization constructor reads these back by key, with a helper that accepts the spawner
 * index in either of two integer types.
 */
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class RGD_FloatingItem : SerializableBehaviour
{
    public SerializableVector3 Position;
    public SerializableVector3 Rotation;
    public int spawnerIndex;
    public uint behaviourIndex;

    public uint uniqueSpawnableIndex;
    public uint floatingObjectIndex;
    public int poolDuplicateIndex;

    public RGD_FloatingItem(PickupItem_Networked pickupNetworked)
    {
        if (pickupNetworked.spawner != null)
        {
            // The spawner's unsigned index is cast to int so that -1 can mark an item with no
            // spawner.
            spawnerIndex = (int)pickupNetworked.spawner.UniqueIndex;
        }
        else
        {
            spawnerIndex = -1;
        }
        
        uniqueSpawnableIndex = pickupNetworked.uniqueSpawnableIndex;
        floatingObjectIndex = pickupNetworked.ObjectIndex;
        poolDuplicateIndex = pickupNetworked.poolDuplicateIndex;
        
        Position = new SerializableVector3(pickupNetworked.transform.position);
        // Rotation is stored as Euler angles in degrees, not as a quaternion.
        Rotation = new SerializableVector3(pickupNetworked.transform.eulerAngles);
        // Without a network behaviour the index stays at its field default of zero.
        if (pickupNetworked.networkBehaviour != null)
        {
            behaviourIndex = pickupNetworked.networkBehaviour.BehaviourIndex;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Position", Position);
        info.AddValue("Rotation", Rotation);
        info.AddValue("SpawnerIndex", spawnerIndex);
        info.AddValue("SpawnableIndex", uniqueSpawnableIndex);
        info.AddValue("FloatingObjectIndex", floatingObjectIndex);
        info.AddValue("PoolDuplicateIndex", poolDuplicateIndex);
        info.AddValue("BehaviourIndex", behaviourIndex);
    }

    public RGD_FloatingItem(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "Position":
                    Position = (SerializableVector3) entry.Value;
                    break;
                case "Rotation":
                    Rotation = (SerializableVector3) entry.Value;
                    break;
                case "SpawnerIndex":
                    // The spawner index value can arrive boxed as uint or int, so a direct cast is
                    // avoided here.
                    spawnerIndex = DeserializeSpawnerIndex(entry.Value);
                    break;
                case "SpawnableIndex":
                    uniqueSpawnableIndex = (uint) entry.Value;
                    break;
                case "FloatingObjectIndex":
                    floatingObjectIndex = (uint) entry.Value;
                    break;
                case "PoolDuplicateIndex":
                    poolDuplicateIndex = (int) entry.Value;
                    break;
                case "BehaviourIndex":
                    behaviourIndex = (uint) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Checks the boxed value's exact type: a uint is read as uint and then cast to int, anything
    /// else goes through the int conversion. Example: a stored uint 7 returns 7.
    /// </summary>
    int DeserializeSpawnerIndex(object e)
    {
        if (e.GetType() == typeof(uint))
        {
            return (int)Helper.ObjToValue<uint>(e);
        }
        return Helper.ObjToValue<int>(e);
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        Position = new SerializableVector3();
        Rotation = new SerializableVector3();
        // -1 is the same no-spawner marker the live constructor uses.
        spawnerIndex = -1;
        uniqueSpawnableIndex = 0;
        floatingObjectIndex = 0;
        poolDuplicateIndex = 0;
        behaviourIndex = 0;
    }
}
