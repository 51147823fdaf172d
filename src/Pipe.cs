/*
 * Grid pipe piece that joins connected pipes into shared groups. On placement it records the
 * snapped build position with PipeGroupManager, finds pipes on the six neighbouring cells, and
 * then joins, merges or creates a group. On removal it untracks the position first, then dissolves
 * the old group. Groups are then rebuilt by flood fill from the pipes still connected, and any new
 * group that is not stable is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pipe : MonoBehaviour
{
	[SerializeField]
	private BitmaskTile bitmaskTile;

	public Block_Pipe block_Pipe;

	[HideInInspector]
	public bool isAboutToBeDestroyed;

	[HideInInspector]
	public PipeGroup pipeGroup;

	[HideInInspector]
	public Vector3 snappedBuildingPosition;

	public void OnPipePlaced()
	{
		snappedBuildingPosition = base.transform.position;
		BlockCreator.SnapBuildPositionWorldToLocalLockedPivot(ref snappedBuildingPosition);
		// Tracking by snapped position is what lets other pipes find this one through
		// GetPipeFromPosition.
		PipeGroupManager.TrackPipe(snappedBuildingPosition, this);
		gameObject.SetActiveSafe(true);
		List<Pipe> nearbyPipes = GetNearbyPipes();
		MergeIntoNearbyPipeGroup(nearbyPipes);
	}

	public void OnPipeRemoved()
	{
		// Untracking before DisconnectFromPipeGroup keeps the flood fills from walking back
		// through this pipe.
		PipeGroupManager.UntrackPipe(snappedBuildingPosition);
		gameObject.SetActiveSafe(false);
		DisconnectFromPipeGroup();
	}

	public void MergeIntoNearbyPipeGroup(List<Pipe> nearbyPipes)
	{
		List<PipeGroup> list = new List<PipeGroup>();
		if (nearbyPipes.ContainsItems())
		{
			foreach (Pipe nearbyPipe in nearbyPipes)
			{
				PipeGroup pipeGroup = nearbyPipe.pipeGroup;
				if (pipeGroup != null)
				{
					list.AddUniqueOnly(pipeGroup);
				}
			}
		}
		if (list.ContainsItems())
		{
			// A single neighbouring group is simply joined. Several groups are merged into the
			// first one, and each of the others is removed from the manager after its pipes are
			// copied out.
			if (list.Count == 1)
			{
				list[0].AddPipe(this);
				return;
			}
			PipeGroup pipeGroup2 = list[0];
			pipeGroup2.AddPipe(this);
			for (int i = 1; i < list.Count; i++)
			{
				// The copy is taken before RemovePipeGroup so the pipes can still be handed to the
				// surviving group.
				List<Pipe> pipesCopy = list[i].GetPipesCopy();
				PipeGroupManager.RemovePipeGroup(list[i]);
				pipeGroup2.AddPipes(pipesCopy);
			}
		}
		else
		{
			PipeGroupManager.CreateNewPipeGroup().AddPipe(this);
		}
	}

	public List<Pipe> GetNearbyPipes()
	{
		List<Pipe> list = new List<Pipe>();
		// Neighbour cells are 1.5 units apart horizontally and 1.21 units vertically, probed
		// forward, back, left, right, up and down.
		Pipe pipeFromPosition = PipeGroupManager.GetPipeFromPosition(snappedBuildingPosition + Vector3.forward * 1.5f);
		Pipe pipeFromPosition2 = PipeGroupManager.GetPipeFromPosition(snappedBuildingPosition - Vector3.forward * 1.5f);
		Pipe pipeFromPosition3 = PipeGroupManager.GetPipeFromPosition(snappedBuildingPosition - Vector3.right * 1.5f);
		Pipe pipeFromPosition4 = PipeGroupManager.GetPipeFromPosition(snappedBuildingPosition + Vector3.right * 1.5f);
		Pipe pipeFromPosition5 = PipeGroupManager.GetPipeFromPosition(snappedBuildingPosition + Vector3.up * 1.21f);
		Pipe pipeFromPosition6 = PipeGroupManager.GetPipeFromPosition(snappedBuildingPosition - Vector3.up * 1.21f);
		// When both pipes use bitmask tiles, a probed pipe is kept only if the tile reports a
		// visible neighbour in that direction: slot 0 is forward, 3 back, 1 left, 2 right, 4 up
		// and 5 down.
		if (bitmaskTile != null)
		{
			BitmaskTile[] neighbours = bitmaskTile.GetNeighbours();
			bitmaskTile.ExcludeOutOfSightNeighbours(ref neighbours);
			if (pipeFromPosition != null && pipeFromPosition.bitmaskTile != null && neighbours[0] == null)
			{
				pipeFromPosition = null;
			}
			if (pipeFromPosition2 != null && pipeFromPosition2.bitmaskTile != null && neighbours[3] == null)
			{
				pipeFromPosition2 = null;
			}
			if (pipeFromPosition3 != null && pipeFromPosition3.bitmaskTile != null && neighbours[1] == null)
			{
				pipeFromPosition3 = null;
			}
			if (pipeFromPosition4 != null && pipeFromPosition4.bitmaskTile != null && neighbours[2] == null)
			{
				pipeFromPosition4 = null;
			}
			if (pipeFromPosition5 != null && pipeFromPosition5.bitmaskTile != null && neighbours[4] == null)
			{
				pipeFromPosition5 = null;
			}
			if (pipeFromPosition6 != null && pipeFromPosition6.bitmaskTile != null && neighbours[5] == null)
			{
				pipeFromPosition6 = null;
			}
		}
		list.AddUniqueOnly(pipeFromPosition);
		list.AddUniqueOnly(pipeFromPosition2);
		list.AddUniqueOnly(pipeFromPosition3);
		list.AddUniqueOnly(pipeFromPosition4);
		list.AddUniqueOnly(pipeFromPosition5);
		list.AddUniqueOnly(pipeFromPosition6);
		// Returns null instead of an empty list when nothing is connected.
		if (!list.ContainsItems())
		{
			return null;
		}
		return list;
	}

	private void FloodFill(List<Pipe> pipesInFloodFill)
	{
		if (pipesInFloodFill == null)
		{
			pipesInFloodFill = new List<Pipe>();
		}
		// The visited check stops recursion around loops; each step is a depth-first visit of the
		// six probed neighbours.
		if (!pipesInFloodFill.Contains(this))
		{
			pipesInFloodFill.Add(this);
			List<Pipe> nearbyPipes = GetNearbyPipes();
			if (nearbyPipes.ContainsItems())
			{
				for (int i = 0; i < nearbyPipes.Count; i++)
				{
					nearbyPipes[i].FloodFill(pipesInFloodFill);
				}
			}
		}
	}

	private void DisconnectFromPipeGroup()
	{
		List<Pipe> list = null;
		if (pipeGroup != null)
		{
			// The member list is copied before the group is removed, and the removed pipe itself
			// is dropped from the copy.
			list = pipeGroup.GetPipesCopy();
			list.Remove(this);
		}
		PipeGroupManager.RemovePipeGroup(pipeGroup);
		if (list == null || !list.ContainsItems())
		{
			return;
		}
		List<PipeGroup> list2 = new List<PipeGroup>();
		for (int i = 0; i < list.Count; i++)
		{
			Pipe pipe = list[i];
			// A fill starts only from a pipe that has no group yet, and it collects every pipe
			// still connected to it into one new group.
			if (pipe.pipeGroup == null)
			{
				List<Pipe> pipesInFloodFill = new List<Pipe>();
				pipe.FloodFill(pipesInFloodFill);
				PipeGroup pipeGroup = PipeGroupManager.CreateNewPipeGroup();
				pipeGroup.AddPipes(pipesInFloodFill);
				list2.Add(pipeGroup);
			}
		}
		if (list2.ContainsItems())
		{
			for (int j = 0; j < list2.Count; j++)
			{
				PipeGroup pipeGroup2 = list2[j];
				// Splitting can leave pieces that fail IsStable, and those groups are destroyed.
				if (!pipeGroup2.IsStable())
				{
					pipeGroup2.DestroyGroup();
				}
			}
		}
	}

	/// <summary>
	/// Debug helper that lists connected pipes and draws green rays to them for 5 seconds.
	/// </summary>
	private void LogNearbyPipes()
	{
		Helper.ClearConsole();
		List<Pipe> nearbyPipes = GetNearbyPipes();
		if (nearbyPipes == null)
		{
			Debug.Log("Could not find any nearby pipes");
			return;
		}
		foreach (Pipe item in nearbyPipes)
		{
			Debug.Log("Connected to: " + item.gameObject.name);
			Debug.DrawRay(base.transform.position, item.transform.position - base.transform.position, Color.green, 5f);
		}
	}

	private void LogFloodFill()
	{
		Helper.ClearConsole();
		List<Pipe> list = new List<Pipe>();
		FloodFill(list);
		if (list.ContainsItems())
		{
			for (int i = 0; i < list.Count; i++)
			{
				Debug.Log("Flood filled to: " + list[i].gameObject.name);
				Debug.DrawRay(base.transform.position, list[i].transform.position - base.transform.position, Color.green, 5f);
			}
		}
		else
		{
			Debug.Log("Could not find any pipes in floodfill");
		}
	}

	/// <summary>
	/// Thin wrappers around OnPipePlaced and OnPipeRemoved.
	/// </summary>
	private void SimulatePipePlaced()
	{
		OnPipePlaced();
	}

	private void SimulatePipeRemoved()
	{
		OnPipeRemoved();
	}
}
