/*
 * Network message that carries a cockpit launch target's local X and Z as whole hundredths.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_TangaroaCockpitLaunch : Message_NetworkBehaviour_ID
{
	public float TargetLocalX
	{
		get
		{
			return (float)this.x / 100f;
		}
		set
		{
			// The cast truncates toward zero, so 1.237 is sent as 123 and read back as 1.23, and
			// -1.237 becomes -123.
			this.x = (int)(value * 100f);
		}
	}

	public float TargetLocalZ
	{
		get
		{
			return (float)this.z / 100f;
		}
		set
		{
			this.z = (int)(value * 100f);
		}
	}

	public Message_TangaroaCockpitLaunch(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, float targetLocalPositionX, float targetLocalPositionZ) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.TargetLocalX = targetLocalPositionX;
		this.TargetLocalZ = targetLocalPositionZ;
	}

	[SerializeField]
	private int x;

	[SerializeField]
	private int z;
}
