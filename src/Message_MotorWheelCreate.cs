/*
 * Network message that carries save snapshots of motor wheels and later applies each snapshot to
 * the live wheel with the same object index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Message_MotorWheelCreate : Message_NetworkBehaviour
{
	public RGD_MotorWheel[] rgdMotors;

	public Message_MotorWheelCreate(Messages type, MonoBehaviour_Network behaviour, MotorWheel[] motors)
		: base(type, behaviour)
	{
		// With no motors, rgdMotors stays null, which RestoreMotorWheels treats the same as an
		// empty list.
		if (motors == null)
		{
			return;
		}
		List<RGD_MotorWheel> list = new List<RGD_MotorWheel>();
		for (int i = 0; i < motors.Length; i++)
		{
			if (motors[i] != null)
			{
				RGD_MotorWheel item = new RGD_MotorWheel(RGDType.Block_Motor_Wheel, motors[i]);
				list.Add(item);
			}
		}
		rgdMotors = list.ToArray();
	}

	public void RestoreMotorWheels(MotorWheel[] motorWheels)
	{
		if (motorWheels != null && motorWheels.ContainsItems() && rgdMotors != null && rgdMotors.ContainsItems())
		{
			RGD_MotorWheel[] array = rgdMotors;
			foreach (RGD_MotorWheel rgdMotor in array)
			{
				if (rgdMotor != null)
				{
					// Matching is by object index, so a snapshot with no live counterpart is
					// skipped without error.
					MotorWheel motorWheel = GetMotorWheelFromObjectIndex(motorWheels, rgdMotor.BlockObjectIndex);
					if (motorWheel != null)
					{
						motorWheel.RestoreMotor(rgdMotor);
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first wheel whose ObjectIndex matches, or null.
	/// </summary>
	private MotorWheel GetMotorWheelFromObjectIndex(MotorWheel[] motorWheels, uint objectIndex)
	{
		for (int i = 0; i < motorWheels.Length; i++)
		{
			if (motorWheels[i].ObjectIndex == objectIndex)
			{
				return motorWheels[i];
			}
		}
		return null;
	}
}
