using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the raft's moving transform (its position and rotation are what the host sends and
/// saves) and knows where the raft's foundations are, in the raft's local space.
/// </summary>
public class RaftCollisionManager : MonoBehaviour
{
	private List<Vector3> blockPositions = new List<Vector3>();

	private void Awake()
	{
		ComponentManager<RaftCollisionManager>.Value = this;
	}

	private void OnDestroy()
	{
		if (ComponentManager<RaftCollisionManager>.Value == this)
		{
			ComponentManager<RaftCollisionManager>.Value = null;
		}
	}

	/// <summary> Reads the foundations of the placed raft, after a load or a change. </summary>
	public void Initialize()
	{
		blockPositions.Clear();
		foreach (Block block in BlockCreator.GetPlacedBlocks())
		{
			if (block != null && block is Block_Foundation)
			{
				blockPositions.Add(transform.InverseTransformPoint(block.transform.position));
			}
		}
	}

	public List<Vector3> GetBlockPositions()
	{
		Initialize();
		return blockPositions;
	}
}
