/*
 * Provides the layer masks for the game's physics queries as static properties, each a bitmask
 * built by LayerMask.GetMask from layer names. Several masks are unions of others, so changing one
 * layer list may call for the same change in its related masks.
 */
using UnityEngine;

/*
 * The physics layer masks the game queries, each made from the layers its name says.
 */
public static class LayerMasks
{
	/// <summary>
	/// Each getter calls GetMask again on every read, so nothing is cached. A layer name with no
	/// layer defined adds no bit.
	/// </summary>
	public static LayerMask MASK_Default => LayerMask.GetMask("Default");
	public static LayerMask MASK_Block => LayerMask.GetMask("Block");
	public static LayerMask MASK_BuildQuad => LayerMask.GetMask("BuildQuad");
	public static LayerMask MASK_BlockCreatorOverlap => LayerMask.GetMask("Block", "BlockCreatorOverlap");
	public static LayerMask MASK_Item => LayerMask.GetMask("Item");
	public static LayerMask MASK_DroppedItem => LayerMask.GetMask("DropItem");
	public static LayerMask MASK_RaycastInteractable => LayerMask.GetMask("RaycastInteractable");
	public static LayerMask MASK_HandCamera => LayerMask.GetMask("HandCamera");
	/// <summary>
	/// Covers both the local and the remote player layers, while MASK_RemotePlayer below leaves out
	/// LocalPlayer.
	/// </summary>
	public static LayerMask MASK_Players => LayerMask.GetMask("Player", "LocalPlayer");
	public static LayerMask MASK_RemotePlayer => LayerMask.GetMask("Player");
	public static LayerMask MASK_Obstruction => LayerMask.GetMask("Default", "Block", "Obstruction", "Terrain");
	public static LayerMask MASK_ProjectileObstruction => LayerMask.GetMask("Default", "Block", "Obstruction", "Terrain", "Water");
	/// <summary>
	/// Uses the same five layers as MASK_ProjectileObstruction, so both give an equal mask.
	/// </summary>
	public static LayerMask MASK_Water_with_obstruction => LayerMask.GetMask("Default", "Block", "Obstruction", "Terrain", "Water");
	public static LayerMask MASK_GroundMask_Raft => LayerMask.GetMask("Block");
	public static LayerMask MASK_GroundMask_NonRaft => LayerMask.GetMask("Default", "Terrain", "Obstruction");
	/// <summary>
	/// The union of MASK_GroundMask_Raft and MASK_GroundMask_NonRaft.
	/// </summary>
	public static LayerMask MASK_GroundMask => LayerMask.GetMask("Block", "Default", "Terrain", "Obstruction");
	public static LayerMask MASK_DomesticRaftCollision => LayerMask.GetMask("DomesticRaftCollision");
	public static LayerMask MASK_DomesticLandmarkCollision => LayerMask.GetMask("DomesticLandmarkCollision");
	public static LayerMask MASK_ZiplineCollision => LayerMask.GetMask("ZiplineCollision");
}
