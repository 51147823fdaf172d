/*
 * Carries a world shift and the resulting shift count to peers. Only the x and z parts of the
 * offset are kept; y is dropped.
 */
using UnityEngine;

[System.Serializable]
public class Message_WorldShiftManager_WorldShift : Message_NetworkBehaviour
{
	public float offsetX;
	public float offsetZ;
	public int newShiftCount;

	public Message_WorldShiftManager_WorldShift(Messages type, MonoBehaviour_Network behaviour, Vector3 worldOffset, int shiftCount) : base(type, behaviour)
	{
		offsetX = worldOffset.x;
		offsetZ = worldOffset.z;
		newShiftCount = shiftCount;
	}
}
