/*
 * Saved seagull: where it is, its network indexes and its health. The loader creates the gull from
 * the first three, then RestoreSeagull puts its health back (a gull saved dead is dead again).
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Seagull : RGD
{
	public SerializableVector3 Position;

	public uint objectIndex;

	public uint entityObjectIndex;

	public float health;

	public RGD_Seagull(RGDType type, Seagull seagull) : base(type, RGDSortingOrder.NetworkBehaviour)
	{
		Position = new SerializableVector3(seagull.transform.position);
		objectIndex = seagull.ObjectIndex;
		entityObjectIndex = seagull.entityComponent.ObjectIndex;
		health = seagull.entityComponent.stat_health.Value;
	}

	public void RestoreSeagull(Seagull seagull)
	{
		seagull.entityComponent.stat_health.Value = health;
		if (health <= 0f && seagull.currentState != SeagullState.Dead)
		{
			seagull.SwitchState(SeagullState.Dead);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Position", Position);
		info.AddValue("ObjectIndex", objectIndex);
		info.AddValue("EntityObjectIndex", entityObjectIndex);
		info.AddValue("Health", health);
	}

	public RGD_Seagull(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "Position":
				Position = (SerializableVector3)entry.Value;
				break;
			case "ObjectIndex":
				objectIndex = (uint)entry.Value;
				break;
			case "EntityObjectIndex":
				entityObjectIndex = (uint)entry.Value;
				break;
			case "Health":
				health = (float)entry.Value;
				break;
			}
		}
	}
}
