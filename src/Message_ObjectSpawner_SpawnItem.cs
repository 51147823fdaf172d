/*
 * Network message that carries everything a receiver needs to reproduce one host spawn. That
 * covers position, Euler rotation, the spawner, object, behaviour and spawnable indices, and the
 * pool duplicate or landmark index. ObjectSpawner.SpawnItemNetwork builds it, and
 * ObjectSpawnerManager.Deserialize replays it through SpawnItem.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_ObjectSpawner_SpawnItem : Message_NetworkBehaviour
{
	/// <summary>
	/// Position and rotation are stored as six separate float fields. These properties pack and
	/// unpack them as Vector3 values.
	/// </summary>
	public Vector3 SpawnRotation
	{
		get
		{
			return new Vector3(this.xRot, this.yRot, this.zRot);
		}
		set
		{
			this.xRot = value.x;
			this.yRot = value.y;
			this.zRot = value.z;
		}
	}

	public Vector3 SpawnPosition
	{
		get
		{
			return new Vector3(this.xPos, this.yPos, this.zPos);
		}
		set
		{
			this.xPos = value.x;
			this.yPos = value.y;
			this.zPos = value.z;
		}
	}

	public Message_ObjectSpawner_SpawnItem(Messages type, MonoBehaviour_Network behaviour, Vector3 spawnPosition, Vector3 spawnEuler, uint uniqueSpawnerIndex, uint spawnedObjectIndex, uint spawnedBehaviourIndex, uint uniqueSpawnableIndex, int poolDuplicateIndex) : base(type, behaviour)
	{
		this.SpawnPosition = spawnPosition;
		this.SpawnRotation = spawnEuler;
		this.uniqueSpawnerIndex = uniqueSpawnerIndex;
		this.uniqueSpawnableIndex = uniqueSpawnableIndex;
		this.spawnedObjectIndex = spawnedObjectIndex;
		this.spawnedBehaviourIndex = spawnedBehaviourIndex;
		this.poolDuplicateIndex = poolDuplicateIndex;
	}

	public uint uniqueSpawnerIndex;

	public uint spawnedObjectIndex;

	public uint spawnedBehaviourIndex;

	[SerializeField]
	private float xRot;

	[SerializeField]
	private float yRot;

	[SerializeField]
	private float zRot;

	[SerializeField]
	private float xPos;

	[SerializeField]
	private float yPos;

	[SerializeField]
	private float zPos;

	public uint uniqueSpawnableIndex;

	/// <summary>
	/// Holds the pool duplicate index, or the landmark's unique index for asset-bundle or
	/// addressable spawns.
	/// </summary>
	public int poolDuplicateIndex;
}
