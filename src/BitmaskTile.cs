using System;
using UnityEngine;

/// <summary>
/// A tile that picks its meshes from its neighbours of the same kind: each side with a neighbour
/// sets one bit (forward 1, left 2, right 4, back 8, up 16, down 32; up and down only when the
/// asset has meshes for 64 values), and the bitmask asset gives the meshes and rotation for it.
/// </summary>
public class BitmaskTile : MonoBehaviour
{
	public SO_TileBitmask tileBitmask;
	public MeshFilter[] meshFilters = new MeshFilter[0];
	public Transform rotationTransform;

	[HideInInspector]
	public int currentBitmaskValue = -1;
	[HideInInspector]
	public Vector3 cell;
	[HideInInspector]
	public bool isTracked;
	[HideInInspector]
	public bool hasCell;

	public Action OnMeshChange;
	public Action OnCompleteVisual;

	public TileBitmaskType TileType => tileBitmask.bitmaskType;

	private int SideCount => tileBitmask.bitmaskMeshes.Length > 16 ? 6 : 4;

	/// <summary> Neighbour tiles of the same kind, forward, left, right, back, up, down (null where none). </summary>
	public BitmaskTile[] GetNeighbours()
	{
		BitmaskTile[] neighbours = new BitmaskTile[6];
		Vector3 ownCell = hasCell ? cell : TileBitmaskManager.GetCell(transform.position);
		for (int i = 0; i < neighbours.Length; i++)
		{
			neighbours[i] = TileBitmaskManager.GetTile(ownCell + TileBitmaskManager.NeighbourOffsets[i], TileType);
		}
		return neighbours;
	}

	/// <summary> Drops neighbours that are not shown (destroyed or inactive, like a removed pipe). </summary>
	public void ExcludeOutOfSightNeighbours(ref BitmaskTile[] neighbours)
	{
		for (int i = 0; i < neighbours.Length; i++)
		{
			if (neighbours[i] != null && !neighbours[i].gameObject.activeInHierarchy)
			{
				neighbours[i] = null;
			}
		}
	}

	public void Refresh(bool refreshNeighbours)
	{
		BitmaskTile[] neighbours = GetNeighbours();
		ExcludeOutOfSightNeighbours(ref neighbours);
		int value = 0;
		for (int i = 0; i < SideCount; i++)
		{
			if (neighbours[i] != null)
			{
				value |= 1 << i;
			}
		}
		currentBitmaskValue = value;
		TileBitmaskConnection connection = tileBitmask.GetBitmaskConnectionFromBitmaskValue(value);
		if (connection != null)
		{
			for (int i = 0; i < meshFilters.Length && i < connection.meshes.Length; i++)
			{
				if (meshFilters[i] != null && connection.meshes[i] != null)
				{
					meshFilters[i].sharedMesh = connection.meshes[i];
				}
			}
			if (rotationTransform != null)
			{
				rotationTransform.localEulerAngles = connection.eulerRotation;
			}
		}
		OnMeshChange?.Invoke();
		if (refreshNeighbours)
		{
			RefreshNeighbours();
		}
		OnCompleteVisual?.Invoke();
	}

	public void RefreshNeighbours()
	{
		foreach (BitmaskTile neighbour in GetNeighbours())
		{
			if (neighbour != null && neighbour != this)
			{
				neighbour.Refresh(false);
			}
		}
	}
}
