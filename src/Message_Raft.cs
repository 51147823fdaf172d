/*
 * Snapshot of the raft's horizontal position, yaw and speed, each stored as an int of hundredths
 * and truncated toward zero, so 12.345 is stored as 1234 and reads back as 12.34.
 */
using System;

[global::System.Serializable]
public class Message_Raft : Message_NetworkBehaviour
{
	public float PositionX
	{
		get
		{
			return (float)this.x / 100f;
		}
		set
		{
			this.x = (int)(value * 100f);
		}
	}

	public float PositionZ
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

	public float RotationY
	{
		get
		{
			return (float)this.y / 100f;
		}
		set
		{
			this.y = (int)(value * 100f);
		}
	}

	public float Velocity
	{
		get
		{
			return (float)this.v / 100f;
		}
		set
		{
			this.v = (int)(value * 100f);
		}
	}

	public Message_Raft(Messages type, MonoBehaviour_Network behaviour, Raft raft, RaftCollisionManager raftCollisionManager) : base(type, behaviour)
	{
		this.PositionX = raftCollisionManager.transform.position.x;
		this.PositionZ = raftCollisionManager.transform.position.z;
		this.RotationY = raftCollisionManager.transform.eulerAngles.y;
		// Velocity holds the squared magnitude of the raft's velocity, so a speed of 3 is sent as
		// 9, stored as 900.
		this.Velocity = raft.Velocity.sqrMagnitude;
	}

	public int x;

	public int z;

	public int y;

	public int v;
}
