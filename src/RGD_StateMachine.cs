/*
 * Saved state of an AI state machine: which state it is in and the saved parts of its states (those
 * whose SaveState returns a record). Restore enters the saved state first and then puts each state's
 * saved part back, so values the state resets on entering are the saved ones afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class RGD_StateMachine : SerializableBehaviour
{
	public int currentStateIndex;

	public RGD_AI_State[] rgdStates;

	public RGD_StateMachine(AI_StateMachine stateMachine)
	{
		currentStateIndex = stateMachine.currentState != null ? (int)stateMachine.currentState.stateIndex : -1;
		List<RGD_AI_State> states = new List<RGD_AI_State>();
		foreach (AI_State state in stateMachine.GetComponentsInChildren<AI_State>(true))
		{
			RGD_AI_State rgdState = state.SaveState();
			if (rgdState != null)
			{
				states.Add(rgdState);
			}
		}
		rgdStates = states.ToArray();
	}

	public virtual void Restore(AI_StateMachine stateMachine)
	{
		if (currentStateIndex != -1)
		{
			stateMachine.ChangeState((uint)currentStateIndex);
		}
		if (rgdStates != null)
		{
			AI_State[] states = stateMachine.GetComponentsInChildren<AI_State>(true);
			foreach (RGD_AI_State rgdState in rgdStates)
			{
				foreach (AI_State state in states)
				{
					if (rgdState != null && state.stateIndex == rgdState.stateIndex)
					{
						rgdState.Restore(state);
						break;
					}
				}
			}
		}
		stateMachine.OnStateMachineRestored();
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("CurrentStateIndex", currentStateIndex);
		info.AddValue("States", rgdStates);
	}

	public RGD_StateMachine(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "CurrentStateIndex":
				currentStateIndex = (int)entry.Value;
				break;
			case "States":
				rgdStates = (RGD_AI_State[])entry.Value;
				break;
			}
		}
	}

	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		currentStateIndex = -1;
	}
}
