/*
 * Carries one hit on a networked entity: the target's object index, the final damage, the hit
 * point and normal, the type of entity that dealt it and an optional buff. The manager object
 * index passed to the base class addresses the message. Both vectors are kept as separate float
 * fields so they serialize, and are rebuilt on each read.
 */
using System;
using UnityEngine;

[global::System.Serializable]
public class Message_NetworkEntity_Damage : Message_NetworkBehaviour_ID
{
	public Vector3 HitPosition
	{
		get
		{
			return new Vector3(this.posX, this.posY, this.posZ);
		}
		private set
		{
			this.posX = value.x;
			this.posY = value.y;
			this.posZ = value.z;
		}
	}

	public Vector3 HitNormal
	{
		get
		{
			return new Vector3(this.hitNormalX, this.hitNormalY, this.hitNormalZ);
		}
		private set
		{
			this.hitNormalX = value.x;
			this.hitNormalY = value.y;
			this.hitNormalZ = value.z;
		}
	}

	public Message_NetworkEntity_Damage(Messages type, MonoBehaviour_Network behaviour, uint managerObjectIndex, uint entityObjectIndex, float damage, Vector3 hitPosition, Vector3 hitNormal, EntityType damageInflictorEntityType, SO_Buff buffAsset) : base(type, behaviour, managerObjectIndex)
	{
		this.entityObjectIndex = entityObjectIndex;
		this.damage = damage;
		this.HitPosition = hitPosition;
		this.HitNormal = hitNormal;
		this.damageInflictorEntityType = damageInflictorEntityType;
		// A missing buff is sent as -1; otherwise the buff's unique index is cast to int.
		this.buffAssetIndex = ((buffAsset != null) ? ((int)buffAsset.UniqueBuffIndex) : -1);
	}

	public EntityType damageInflictorEntityType;

	public uint entityObjectIndex;

	public int buffAssetIndex;

	public float damage;

	[SerializeField]
	private float posX;

	[SerializeField]
	private float posY;

	[SerializeField]
	private float posZ;

	[SerializeField]
	private float hitNormalX;

	[SerializeField]
	private float hitNormalY;

	[SerializeField]
	private float hitNormalZ;
}
