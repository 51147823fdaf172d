/*
 * Saved creature: what kind it is, where it is, its size, its network indexes, its health and its
 * state machine. The loader creates the creature from the first five (Network_Host_Entities and
 * LandmarkEntitySpawner), then RestoreAINetworkBehaviour puts the rest back.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_AI_NetworkBehaviour : RGD
{
	public AI_NetworkBehaviourType networkBehaviourType;

	public SerializableVector3 position;

	public float scaleSize;

	public uint aiObjectIndex;

	public uint aiEntityObjectIndex;

	public float health;

	public RGD_StateMachine rgdStateMachine;

	/// <summary>
	/// Takes a snapshot of a live creature. It reads through behaviour.networkEntity, so that
	/// entity must already be set. rgdStateMachine stays null when the creature has no
	/// AI_StateMachine component.
	/// </summary>
	public RGD_AI_NetworkBehaviour(AI_NetworkBehaviour behaviour) : base(RGDType.AI_NetworkBehaviour, RGDSortingOrder.NetworkBehaviour)
	{
		networkBehaviourType = behaviour.behaviourType;
		position = new SerializableVector3(behaviour.transform.position);
		scaleSize = behaviour.scaledSize;
		aiObjectIndex = behaviour.ObjectIndex;
		aiEntityObjectIndex = behaviour.networkEntity.ObjectIndex;
		health = behaviour.networkEntity.stat_health.Value;
		AI_StateMachine stateMachine = behaviour.GetComponent<AI_StateMachine>();
		if (stateMachine != null)
		{
			rgdStateMachine = stateMachine.GetStateMachineData();
		}
	}

	public void RestoreAINetworkBehaviour(AI_NetworkBehaviour behaviour)
	{
		// OnRestoreStart runs before health and the state machine are set, and OnRestoreFinished
		// runs after. The creature's hooks therefore see it both before and after the saved values
		// are in.
		behaviour.OnRestoreStart(this);
		// Marks the creature as loaded before its Start, which then keeps the restored values.
		behaviour.hasBeenLoaded = true;
		behaviour.networkEntity.stat_health.Value = health;
		AI_StateMachine stateMachine = behaviour.GetComponent<AI_StateMachine>();
		// Both checks are needed. If the record was saved without a state machine, or the creature
		// now lacks one, the creature's current state machine is left as it is.
		if (rgdStateMachine != null && stateMachine != null)
		{
			rgdStateMachine.Restore(stateMachine);
		}
		behaviour.OnRestoreFinished(this);
	}

	/// <summary>
	/// Writes the behaviour type as an int under these key names. The deserializing constructor
	/// matches the same names, so renaming a key on only one side loses that field on load.
	/// </summary>
	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("NetworkBehaviourType", (int)networkBehaviourType);
		info.AddValue("Position", position);
		info.AddValue("ScaleSize", scaleSize);
		info.AddValue("AIObjectIndex", aiObjectIndex);
		info.AddValue("AIEntityObjectIndex", aiEntityObjectIndex);
		info.AddValue("Health", health);
		info.AddValue("StateMachine", rgdStateMachine);
	}

	public RGD_AI_NetworkBehaviour(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Keys not named below are skipped. A key missing from the data sets nothing here.
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "NetworkBehaviourType":
				networkBehaviourType = (AI_NetworkBehaviourType)(int)entry.Value;
				break;
			case "Position":
				position = (SerializableVector3)entry.Value;
				break;
			case "ScaleSize":
				scaleSize = (float)entry.Value;
				break;
			case "AIObjectIndex":
				aiObjectIndex = (uint)entry.Value;
				break;
			case "AIEntityObjectIndex":
				aiEntityObjectIndex = (uint)entry.Value;
				break;
			case "Health":
				health = (float)entry.Value;
				break;
			case "StateMachine":
				rgdStateMachine = (RGD_StateMachine)entry.Value;
				break;
			}
		}
	}
}
