/*
 * Network message that names a spawned item by two indices: the spawner's unique index and the
 * object's index within it.
 */
using System;

[Serializable]
public class Message_ObjectSpawner_RemoveItem : Message_NetworkBehaviour
{
	public Message_ObjectSpawner_RemoveItem(Messages type, MonoBehaviour_Network behaviour, uint uniqueSpawnerIndex, uint spawnedObjectIndex) : base(type, behaviour)
	{
		this.uniqueSpawnerIndex = uniqueSpawnerIndex;
		this.spawnedObjectIndex = spawnedObjectIndex;
	}

	public uint uniqueSpawnerIndex;

	public uint spawnedObjectIndex;
}
