/*
 * Decides whether a buildable item may be attached to one face of a block, and which surface entry
 * applies there. A hit normal is turned into a side relative to the quad's own transform and then
 * matched against acceptableBuildSides. AcceptsBlock puts the quad type's own check in front of
 * this side test.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Steamworks;
using System;

/// <summary>
/// Pairs one side of a quad, or All, with the DPS type used to look up the prefab built there.
/// </summary>
[Serializable]
public class BlockSurface
{
	public SurfaceType surfaceType;
	public DPS dpsType;
}

public class BlockQuad : MonoBehaviour
{
	public SO_BlockQuadType quadType;
	public BlockSurface[] acceptableBuildSides;
	public bool snapToQuadRotation;
	public bool snapToQuadPosition;
	private BoxCollider quadCollider;
	private Block parentBlock;

	public BoxCollider QuadCollider
	{
		get
		{
			// The component is looked up on first access and then cached; while none is found,
			// each access looks again.
			if (this.quadCollider == null)
			{
				this.quadCollider = base.transform.GetComponent<BoxCollider>();
			}
			return this.quadCollider;
		}
	}

	public Block ParentBlock
	{
		get
		{
			// This is set in OnEnable, so it is null until the quad has been enabled once.
			return this.parentBlock;
		}
	}

	public bool CanBuildOnSurface(Item_Base blockItem, Vector3 surfaceNormal)
	{
		SurfaceType surfaceType = BlockQuad.ConvertNormalToSurfaceType(surfaceNormal, base.transform);
		foreach (BlockSurface blockSurface in this.acceptableBuildSides)
		{
			// An entry allows building only if its side matches and the item has a prefab for that
			// entry's DPS type. Entries that match the side but have no prefab are skipped, and
			// later entries are still tried.
			if ((blockSurface.surfaceType == SurfaceType.All || blockSurface.surfaceType == surfaceType) && blockItem.settings_buildable.GetBlockPrefab(blockSurface.dpsType) != null)
			{
				return true;
			}
		}
		return false;
	}

	public bool AcceptsDpsType(DPS type)
	{
		foreach (BlockSurface blockSurface in this.acceptableBuildSides)
		{
			if (blockSurface.dpsType == type)
			{
				return true;
			}
		}
		return false;
	}

	public bool AcceptsBlock(Item_Base blockItem, Vector3 surfaceNormal)
	{
		return this.quadType.AcceptsBlock(blockItem) && this.CanBuildOnSurface(blockItem, surfaceNormal);
	}

	public BlockSurface GetSurfaceFromNormal(Vector3 surfaceNormal)
	{
		SurfaceType surfaceType = BlockQuad.ConvertNormalToSurfaceType(surfaceNormal, base.transform);
		// Unlike CanBuildOnSurface, this ignores the item, so when several entries share a side it
		// can return a different entry than the one that allowed the build.
		foreach (BlockSurface blockSurface in this.acceptableBuildSides)
		{
			if (blockSurface.surfaceType == SurfaceType.All || blockSurface.surfaceType == surfaceType)
			{
				return blockSurface;
			}
		}
		return null;
	}

	private void OnEnable()
	{
		this.parentBlock = base.GetComponentInParent<Block>();
	}

	public static SurfaceType ConvertNormalToSurfaceType(Vector3 normal, Transform objectTransform)
	{
		// Each test uses Unity's Vector3 equality, which allows only a tiny difference. A tilted
		// normal such as (0, 0.7, 0.7) against up (0, 1, 0) therefore falls through to None.
		if (normal == objectTransform.forward)
		{
			return SurfaceType.Front;
		}
		if (normal == -objectTransform.forward)
		{
			return SurfaceType.Back;
		}
		if (normal == objectTransform.right)
		{
			return SurfaceType.Right;
		}
		if (normal == -objectTransform.right)
		{
			return SurfaceType.Left;
		}
		if (normal == objectTransform.up)
		{
			return SurfaceType.Top;
		}
		if (normal == -objectTransform.up)
		{
			return SurfaceType.Bottom;
		}
		return SurfaceType.None;
	}
}
