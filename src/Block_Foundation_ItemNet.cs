/*
 * Saves and creates this foundation variant with the ItemCollector found among its children,
 * including inactive ones.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;

public class Block_Foundation_ItemNet : Block_Foundation
{
	public override RGD Serialize_Save()
	{
		return new RGD_ItemCollector(RGDType.Block_ItemCollector, this, base.GetComponentInChildren<ItemCollector>(true));
	}

	public override RGD_Block GetBlockCreationData()
	{
		return new RGD_ItemCollector(RGDType.Block_ItemCollector, this, base.GetComponentInChildren<ItemCollector>(true));
	}
}
