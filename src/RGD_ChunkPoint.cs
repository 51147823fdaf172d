/*
 * Snapshot of a chunk point: its world position, point type, spawn and corruption flags, whether
 * its spawned object is active, and the indices linking it to its spawner, its spawnable floating
 * object and the object it spawned. The constructor reads these from a ChunkPoint, GetObjectData
 * writes them under named keys, and the serialization constructor reads them back; -1 marks a
 * missing link in each index.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data - CHUNK POINT DATA!!
/// </summary>
[System.Serializable]
public class RGD_ChunkPoint : SerializableBehaviour
{
	#region basic data

	public SerializableVector3 worldPosition;
	public ChunkPointType chunkPointType;
	public bool hasSpawnedObject;
	public bool isAddedByForce;
	public bool isCorrupt;
	public bool visible;

	#endregion
	#region interesting data

	public int spawnerIndex = -1;
	public int spawnableUniqueIndex = -1;
	public int spawnedObjectIndex = -1;

	#endregion

    public RGD_ChunkPoint(ChunkPoint point)
    {
		this.worldPosition = new SerializableVector3(point.worldPosition);
		this.chunkPointType = point.rule.ChunkPointType;
		this.isAddedByForce = point.IsAddedByForce;
		this.isCorrupt = point.IsCorrupt;
		this.hasSpawnedObject = point.HasSpawnedObject;
		// A missing spawner gives uint.MaxValue, and the unchecked cast to int turns that into -1,
		// matching the field default; a present spawner's uint index goes through the same cast.
		this.spawnerIndex = (int)(point.spawner == null ? uint.MaxValue : point.spawner.UniqueIndex);
		this.spawnedObjectIndex = point.HasSpawnedObject ? (int)point.spawnedObject.ObjectIndex : -1;
		this.spawnableUniqueIndex = (int)(point.spawnableFloatingObject == null ? uint.MaxValue : point.spawnableFloatingObject.uniqueIndex);
		// Visible is only true when there is a spawned object whose GameObject is itself active.
		this.visible = point.HasSpawnedObject ? point.spawnedObject.gameObject.activeSelf : false;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		// Serialize thing.
		info.AddValue("WorldPosition", worldPosition);
		info.AddValue("ChunkPointType", chunkPointType);
		// spawnableUniqueIndex is written and read under the key FloatingObjectIndex, not its
		// field name.
		info.AddValue("FloatingObjectIndex", spawnableUniqueIndex);
		info.AddValue("SpawnedObjectIndex", spawnedObjectIndex);
		info.AddValue("HasSpawnedObject", hasSpawnedObject);
		info.AddValue("IsAddedByForce", isAddedByForce);
		info.AddValue("SpawnerIndex", spawnerIndex);
		info.AddValue("IsCorrupt", isCorrupt);
		info.AddValue("Visible", visible);
	}
	public RGD_ChunkPoint(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Deserialize our object here.
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "WorldPosition":
					worldPosition = (SerializableVector3)v.Value;
					break;
				case "ChunkPointType":
					// ChunkPointType is cast directly from the stored value, while most other
					// fields go through Helper.ObjToValue.
					chunkPointType = (ChunkPointType)v.Value;
					break;
				case "FloatingObjectIndex":
					spawnableUniqueIndex = Helper.ObjToValue<int>(v.Value);
					break;
				case "SpawnedObjectIndex":
					spawnedObjectIndex = Helper.ObjToValue<int>(v.Value);
					break;
				case "HasSpawnedObject":
					hasSpawnedObject = Helper.ObjToValue<bool>(v.Value);
					break;
				case "IsAddedByForce":
					isAddedByForce = Helper.ObjToValue<bool>(v.Value);
					break;
				case "SpawnerIndex":
					spawnerIndex = Helper.ObjToValue<int>(v.Value);
					break;
				case "IsCorrupt":
					isCorrupt = Helper.ObjToValue<bool>(v.Value);
					break;
				case "Visible":
					visible = Helper.ObjToValue<bool>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// The position has no default value, so code reading worldPosition must allow for null.
		worldPosition = null;
		chunkPointType = ChunkPointType.None;
		spawnableUniqueIndex = -1;
		spawnerIndex = -1;
		spawnedObjectIndex = -1;
		hasSpawnedObject = false;
		isAddedByForce = false;
		isCorrupt = false;
		visible = false;
	}
}
