/*
 * Network message pushing a block's new health and maximum health, addressed by its object index.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

[Serializable]
public class Message_BlockCreator_UpdateHealth : Message_NetworkBehaviour
{
	public int newHealth;
	public int newMaxHealth;
	public uint blockObjectIndex;

	public Message_BlockCreator_UpdateHealth(Messages type, MonoBehaviour_Network behaviour, uint blockObjectIndex, int newHealth, int newMaxHealth) : base(type, behaviour)
	{
		this.newHealth = newHealth;
		this.newMaxHealth = newMaxHealth;
		this.blockObjectIndex = blockObjectIndex;
	}
}
