/*
 * Asset holding pipe collider connections, each mapping bitmask values to a collider prefab.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PipeColliderInfo", menuName = "Raft/PipeColliderInfo")]
public class SO_PipeColliderInfo : ScriptableObject
{
	public PipeColliderConnection[] pipeColliderConnections;
}
