/*
 * Network message carrying a batch of block creation data, sent with the BlockCreator as its
 * behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

[Serializable]
public class Message_BlockCreator_Create : Message_NetworkBehaviour
{
	public RGD_Block[] rgdBlocks;

	public Message_BlockCreator_Create(Messages type, BlockCreator creator, RGD_Block[] rgdBlocks) : base(type, creator)
	{
		this.rgdBlocks = rgdBlocks;
	}
}
