/*
 * Registers a placed block's bitmask tile with TileBitmaskManager a short delay after placement,
 * and unregisters it when the block is destroyed. Both steps refresh the tiles so that neighbours
 * update.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;

public class Block_BitmaskTile : Block
{
	[SerializeField]
	protected BitmaskTile bitmaskTile;
	protected bool hasBeenPlaced;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// A block destroyed during the 0.1 s delay, before hasBeenPlaced is set, is never removed
		// from the manager.
		if (this.bitmaskTile != null && !GameManager.IsLeavingGame && this.hasBeenPlaced)
		{
			TileBitmaskManager.RemoveTile(this.bitmaskTile);
			this.bitmaskTile.RefreshNeighbours();
		}
	}

	public override void OnFinishedPlacement()
	{
		base.OnFinishedPlacement();
		// The method is invoked by name, so this string must match the late method below.
		base.Invoke("OnFinishPlacementLate", 0.1f);
	}

	protected virtual void OnFinishPlacementLate()
	{
		if (this.bitmaskTile != null)
		{
			TileBitmaskManager.AddTile(this.bitmaskTile);
			this.bitmaskTile.Refresh(true);
		}
		this.hasBeenPlaced = true;
	}
}
