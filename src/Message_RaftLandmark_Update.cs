/*
 * A network message carrying a raft landmark's world position and Euler rotation. Both are
 * captured when the message is built and read by clients as targets to smooth toward.
 */
using System;

[Serializable]
public class Message_RaftLandmark_Update : Message_NetworkBehaviour
{
	public SerializableVector3 Position;

	public SerializableVector3 Euler;

	public Message_RaftLandmark_Update(Messages type, MonoBehaviour_Network behaviour, RaftLandmark raftLandmark)
		: base(type, behaviour)
	{
		Position = new SerializableVector3(raftLandmark.transform.position);
		Euler = new SerializableVector3(raftLandmark.transform.eulerAngles);
	}
}
