/*
 * A placement message for an upgrade. It also names the block to remove and the upgrade item
 * index, and carries the upgrading player.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

[Serializable]
public class Message_BlockCreator_UpgradeBlock : Message_BlockCreator_PlaceBlock
{
	/// <summary>
	/// Stored as a raw ulong and wrapped into a CSteamID each time PlayerUpgradingSteamID is read.
	/// </summary>
	[SerializeField]
	private ulong playerUpgradingSteamID;
	public uint removeBlockObjectIndex;
	public int upgradeItemIndex;

	public CSteamID PlayerUpgradingSteamID
	{
		get
		{
			return new CSteamID(this.playerUpgradingSteamID);
		}
	}

	public Message_BlockCreator_UpgradeBlock(Messages type, MonoBehaviour_Network behaviour, int buildableUniqueIndex, uint blockObjectIndex, uint networkedObjectIndex, uint networkedBehaviourIndex, Vector3 localPosition, Vector3 localEuler, int hotSlotIndex, DPS dpsType, uint removeBlockObjectIndex, int upgradeItemIndex, ulong playerUpgradingSteamID) : base(type, behaviour, buildableUniqueIndex, blockObjectIndex, networkedObjectIndex, networkedBehaviourIndex, localPosition, localEuler, hotSlotIndex, dpsType)
	{
		this.removeBlockObjectIndex = removeBlockObjectIndex;
		this.upgradeItemIndex = upgradeItemIndex;
		this.playerUpgradingSteamID = playerUpgradingSteamID;
	}
}
