/*
 * Saved revive state: how far its revive timer has run.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_AI_Revive : RGD_AI_State
{
	public float reviveProgress;

	public RGD_AI_Revive(AI_State_Revive state) : base(state)
	{
		// Stores the timer's progress as GetProgress reports it, and Restore hands that same value
		// back to SetProgress.
		reviveProgress = state.reviveTimer.GetProgress();
	}

	public override void Restore(AI_State state)
	{
		// The base part is restored first, then the revive part. A state that is not an
		// AI_State_Revive gets only the base part, and the saved progress is ignored.
		base.Restore(state);
		AI_State_Revive reviveState = state as AI_State_Revive;
		if (reviveState != null)
		{
			reviveState.reviveTimer.SetProgress(reviveProgress);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("ReviveProgress", reviveProgress);
	}

	public RGD_AI_Revive(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
			case "ReviveProgress":
				reviveProgress = (float)entry.Value;
				break;
			}
		}
	}
}
