/*
 * Adds the interactable's current index to this block's creation data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;

public class Block_Interactable : Block
{
	[SerializeField]
	private Placeable_Interactable interactable;

	public override RGD_Block GetBlockCreationData()
	{
		return new RGD_Block_Interactable(RGDType.Block_Interactable, this, this.interactable.CurrentIndex);
	}
}
