using System;
using UnityEngine;

/*
 * The older Shark's state for the other players (Shark.Serialize_Update): where it is and faces,
 * whether it is biting the raft or a bait, and the animator triggers fired since the last update.
 * While it bites the raft the position is local to the raft, as the client's copy is parented too.
 */
[Serializable]
public class Message_Shark : Message_NetworkBehaviour
{
	// position
	public int x, y, z;
	public Vector3 Position { get { return new Vector3(x / 100f, y / 100f, z / 100f); } set { x = (int)(value.x * 100); y = (int)(value.y * 100); z = (int)(value.z * 100); } }

	// forward direction
	public int q, w, v;
	public Vector3 ForwardDirection { get { return new Vector3(q / 100f, w / 100f, v / 100f); } set { q = (int)(value.x * 100); w = (int)(value.y * 100); v = (int)(value.z * 100); } }

	public bool anim_BitingRaft;
	public bool bitingBait;
	public string[] anim_triggers;

	public Message_Shark(Messages type, MonoBehaviour_Network behaviour, Shark shark) : base(type, behaviour)
	{
		anim_BitingRaft = shark.bitingRaft;
		bitingBait = shark.bitingRaft && shark.targetBlock is SharkBait;
		Position = anim_BitingRaft && !bitingBait ? shark.transform.localPosition : shark.transform.position;
		ForwardDirection = shark.transform.forward;

		// The triggers are sent once: the list starts over for the next update.
		anim_triggers = shark.networkAnimTriggers.ToArray();
		shark.networkAnimTriggers.Clear();
	}
}
