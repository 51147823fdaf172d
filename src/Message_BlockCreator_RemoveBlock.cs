/*
 * Network message asking for a block to be removed. It identifies the block only by its
 * ObjectIndex and carries the removing player's Steam ID.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

[Serializable]
public class Message_BlockCreator_RemoveBlock : Message_NetworkBehaviour_SteamID
{
	public uint blockObjectIndex;
	[SerializeField]
	private bool u;

	/// <summary>
	/// Read-only view of u, which only the constructor sets.
	/// </summary>
	public bool UpdateBounds
	{
		get
		{
			return this.u;
		}
	}

	public Message_BlockCreator_RemoveBlock(Messages type, MonoBehaviour_Network behaviour, CSteamID playerRemovingBlock, Block block, bool updateBounds) : base(type, behaviour, playerRemovingBlock)
	{
		this.blockObjectIndex = block.ObjectIndex;
		this.u = updateBounds;
	}
}
