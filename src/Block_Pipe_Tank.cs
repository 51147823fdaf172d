/*
 * Saves and creates a fuel-tank pipe block from its Placeable_Tank alone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;

public class Block_Pipe_Tank : Block_Pipe
{
	[SerializeField]
	private Placeable_Tank placeableTank;

	public override RGD Serialize_Save()
	{
		return new RGD_Block_FuelTank(this.placeableTank);
	}

	public override RGD_Block GetBlockCreationData()
	{
		return new RGD_Block_FuelTank(this.placeableTank);
	}
}
