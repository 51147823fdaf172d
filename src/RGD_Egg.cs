/*
 * One chicken egg lying on the raft: its position relative to the raft pivot and its object index.
 */
using System;

[Serializable]
public class RGD_Egg
{
	public SerializableVector3 localRaftPosition;

	public uint eggObjectIndex;

	public RGD_Egg(PickupItem_Networked egg)
	{
		localRaftPosition = new SerializableVector3(egg.transform.localPosition);
		eggObjectIndex = egg.ObjectIndex;
	}
}
