/*
 * Captures steering wheel state as RGD_SteeringWheel records, then restores it by matching each
 * record's block object index to a live wheel whose RestoreWheel clamps the saved rotation.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Message_SteeringWheel_Create : Message_NetworkBehaviour
{
	public Message_SteeringWheel_Create(Messages type, MonoBehaviour_Network behaviour, SteeringWheel[] steeringWheels) : base(type, behaviour)
	{
		// Null input leaves rgdSteeringWheels null, and RestoreSteeringWheels returns early for
		// that case.
		if (steeringWheels == null)
		{
			return;
		}
		List<RGD_SteeringWheel> list = new List<RGD_SteeringWheel>();
		for (int i = 0; i < steeringWheels.Length; i++)
		{
			SteeringWheel steeringWheel = steeringWheels[i];
			// Null wheels are dropped, so record positions need not line up with the input array;
			// restoring therefore matches on object index instead.
			if (!(steeringWheel == null))
			{
				list.Add(new RGD_SteeringWheel(RGDType.Block_SteeringWheel, steeringWheel));
			}
		}
		this.rgdSteeringWheels = list.ToArray();
	}

	public void RestoreSteeringWheels(SteeringWheel[] steeringWheels)
	{
		if (steeringWheels == null || !steeringWheels.ContainsItems())
		{
			return;
		}
		if (this.rgdSteeringWheels == null || !this.rgdSteeringWheels.ContainsItems())
		{
			return;
		}
		foreach (RGD_SteeringWheel rgd_SteeringWheel in this.rgdSteeringWheels)
		{
			if (rgd_SteeringWheel != null)
			{
				SteeringWheel steeringWheelFromObjectIndex = this.GetSteeringWheelFromObjectIndex(steeringWheels, rgd_SteeringWheel.BlockObjectIndex);
				// Records whose wheel is no longer present are skipped.
				if (steeringWheelFromObjectIndex != null)
				{
					steeringWheelFromObjectIndex.RestoreWheel(rgd_SteeringWheel);
				}
			}
		}
	}

	private SteeringWheel GetSteeringWheelFromObjectIndex(SteeringWheel[] steeringWheels, uint objectIndex)
	{
		// Linear scan: the first matching wheel is returned, or null when none match.
		for (int i = 0; i < steeringWheels.Length; i++)
		{
			if (steeringWheels[i].ObjectIndex == objectIndex)
			{
				return steeringWheels[i];
			}
		}
		return null;
	}

	public RGD_SteeringWheel[] rgdSteeringWheels;
}
