using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every placed bitmask tile by its build cell (half-block steps sideways, half-floor steps up),
/// so a tile can find its neighbours of the same kind.
/// </summary>
public static class TileBitmaskManager
{
	private static Dictionary<Vector3, List<BitmaskTile>> tiles = new Dictionary<Vector3, List<BitmaskTile>>();

	/// <summary> Offsets of the six neighbour cells: forward, left, right, back, up, down. </summary>
	public static readonly Vector3[] NeighbourOffsets = new Vector3[]
	{
		new Vector3(0f, 0f, 2f),
		new Vector3(-2f, 0f, 0f),
		new Vector3(2f, 0f, 0f),
		new Vector3(0f, 0f, -2f),
		new Vector3(0f, 2f, 0f),
		new Vector3(0f, -2f, 0f)
	};

	/// <summary> The tile's cell: its position local to the build pivot, counted in half blocks and half floors. </summary>
	public static Vector3 GetCell(Vector3 worldPosition)
	{
		Vector3 local = BlockCreator.WorldToLocalLockedPivot(worldPosition);
		return new Vector3(Mathf.Round(local.x / BlockCreator.HalfBlockSize), Mathf.Round(local.y / BlockCreator.HalfFloorHeight), Mathf.Round(local.z / BlockCreator.HalfBlockSize));
	}

	public static void AddTile(BitmaskTile tile)
	{
		if (tile == null)
		{
			return;
		}
		RemoveTile(tile);
		tile.cell = GetCell(tile.transform.position);
		tile.hasCell = true;
		List<BitmaskTile> list;
		if (!tiles.TryGetValue(tile.cell, out list))
		{
			list = new List<BitmaskTile>();
			tiles.Add(tile.cell, list);
		}
		list.Add(tile);
		tile.isTracked = true;
	}

	public static void RemoveTile(BitmaskTile tile)
	{
		if (tile == null || !tile.isTracked)
		{
			return;
		}
		List<BitmaskTile> list;
		if (tiles.TryGetValue(tile.cell, out list))
		{
			list.Remove(tile);
			if (list.Count == 0)
			{
				tiles.Remove(tile.cell);
			}
		}
		tile.isTracked = false;
	}

	public static BitmaskTile GetTile(Vector3 cell, TileBitmaskType type)
	{
		List<BitmaskTile> list;
		if (tiles.TryGetValue(cell, out list))
		{
			foreach (BitmaskTile tile in list)
			{
				if (tile != null && tile.TileType == type)
				{
					return tile;
				}
			}
		}
		return null;
	}
}
