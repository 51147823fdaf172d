/*
 * Saved part of one AI state. The base holds the state's index, by which RGD_StateMachine finds the
 * state again on load; records of particular states add and restore their own fields.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_AI_State : SerializableBehaviour
{
	public uint stateIndex;

	public RGD_AI_State(AI_State state)
	{
		stateIndex = state.stateIndex;
	}

	// The base part has nothing to put back: its index only selected the state.
	public virtual void Restore(AI_State state)
	{
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("StateIndex", stateIndex);
	}

	public RGD_AI_State(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "StateIndex":
				stateIndex = (uint)entry.Value;
				break;
			}
		}
	}
}
