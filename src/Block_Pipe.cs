/*
 * Builds pipe blocks from one or more pipe/bitmask-tile pairs. Placement does two things: for a
 * pipe that is not a socket, it removes the first on/off collider, and it schedules a late step
 * 0.1 s later. That late step registers every tile, hooks the first non-socket tile's mesh changes
 * to rebuild the pipe collider, and, on the host, reports placement and merges pipes into nearby
 * groups after a further 0.1 s. Destruction reverses this: handlers are unhooked, the host reports
 * removal, and tiles are unregistered. Socket pipes use the base stability test; other pipes
 * instead break up unstable pipe groups.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using TMPro;
using Steamworks;

[Serializable]
public class Block_PipeBitmask
{
	public Pipe pipe;
	public BitmaskTile bitmaskTile;
}

public class Block_Pipe : Block
{
	[SerializeField]
	private SO_PipeColliderInfo pipeColliderInfo;
	[SerializeField]
	private Block_PipeBitmask[] pipeBitmaskConnections;
	private GameObject currentPipeCollider;
	private bool hasPipeSocket;
	/// <summary>
	/// This keeps the exact delegate that was subscribed, because a new lambda would not match it
	/// when unsubscribing.
	/// </summary>
	private Action meshChangeHandler;

	public bool HasPipeConnections
	{
		get
		{
			return this.pipeBitmaskConnections != null && this.pipeBitmaskConnections.ContainsItems<Block_PipeBitmask>();
		}
	}

	protected override void OnDestroy()
	{
		if (this.HasPipeConnections)
		{
			foreach (Block_PipeBitmask con in this.pipeBitmaskConnections)
			{
				if (con.bitmaskTile != null)
				{
					// If the late placement step never ran, the handler is null, and removing null
					// leaves the event unchanged. A new Action over the same method and target
					// compares equal, so that removal also works.
					con.bitmaskTile.OnMeshChange -= this.meshChangeHandler;
					if (Raft_Network.IsHost)
						con.bitmaskTile.OnCompleteVisual -= new Action(this.OnBitmaskTileCompleteVisual);
				}
			}
		}
		if (Raft_Network.IsHost && !GameManager.IsLeavingGame && this.hasBeenPlaced && this.HasPipeConnections)
		{
			foreach (Block_PipeBitmask block_PipeBitmask in this.pipeBitmaskConnections)
			{
				// Pipes already flagged isAboutToBeDestroyed are not told about the removal.
				if (block_PipeBitmask.pipe != null && !block_PipeBitmask.pipe.isAboutToBeDestroyed)
				{
					block_PipeBitmask.pipe.OnPipeRemoved();
				}
			}
		}
		foreach (Block_PipeBitmask block_PipeBitmask2 in this.pipeBitmaskConnections)
		{
			if (block_PipeBitmask2.bitmaskTile != null && !GameManager.IsLeavingGame && this.hasBeenPlaced)
			{
				TileBitmaskManager.RemoveTile(block_PipeBitmask2.bitmaskTile);
				block_PipeBitmask2.bitmaskTile.RefreshNeighbours();
			}
		}
		base.OnDestroy();
	}

	protected override void Awake()
	{
		base.Awake();
		if (this.HasPipeConnections)
		{
			foreach (Block_PipeBitmask block_PipeBitmask in this.pipeBitmaskConnections)
			{
				// Any one PipeSocket among the connections makes IsStable use the base block
				// check.
				if (block_PipeBitmask.pipe != null && block_PipeBitmask.pipe is PipeSocket)
				{
					this.hasPipeSocket = true;
					break;
				}
			}
		}
	}

	private void MergeIntoNearbyPipesLate()
	{
		if (this.HasPipeConnections)
		{
			foreach (Block_PipeBitmask block_PipeBitmask in this.pipeBitmaskConnections)
			{
				if (block_PipeBitmask.pipe != null)
				{
					List<Pipe> nearbyPipes = block_PipeBitmask.pipe.GetNearbyPipes();
					block_PipeBitmask.pipe.MergeIntoNearbyPipeGroup(nearbyPipes);
				}
			}
		}
	}

	private void OnBitmaskTileChange(BitmaskTile bitmaskTile)
	{
		if (null != this.pipeColliderInfo)
		{
			for (int i = 0; i < this.pipeColliderInfo.pipeColliderConnections.Length; i++)
			{
				PipeColliderConnection p = this.pipeColliderInfo.pipeColliderConnections[i];
				// Uses the first collider prefab that lists the tile's current bitmask value. If
				// none lists it, the old collider is kept.
				if (p.ContainsBitmaskValue(bitmaskTile.currentBitmaskValue))
				{
					if (this.currentPipeCollider != null)
					{
						UnityEngine.Object.Destroy(this.currentPipeCollider);
					}
					// The collider is parented under the tile's rotationTransform and its local
					// position and rotation are reset to zero, so it follows the tile's rotation.
					// stableComponent is then re-pointed at the new collider.
					this.currentPipeCollider = UnityEngine.Object.Instantiate<GameObject>(p.colliderPrefab, base.transform.position, base.transform.rotation, bitmaskTile.rotationTransform);
					this.currentPipeCollider.transform.localPosition = this.currentPipeCollider.transform.localEulerAngles = Vector3.zero;
					this.stableComponent = this.currentPipeCollider.GetComponent<StableComponent>();
					return;
				}
			}
		}
	}

	private void OnBitmaskTileCompleteVisual()
	{
		base.Invoke("MergeIntoNearbyPipesLate", 0.1f);
	}

	public override void OnFinishedPlacement()
	{
		base.OnFinishedPlacement();
		if (this.onoffColliders.ContainsItems<GameObject>() && this.onoffColliders[0] != null && this.HasPipeConnections)
		{
			foreach (Block_PipeBitmask block_PipeBitmask in this.pipeBitmaskConnections)
			{
				// The first on/off collider is destroyed, and the array dropped, as soon as any
				// connection holds a pipe that is not a socket.
				if (block_PipeBitmask.pipe != null && !(block_PipeBitmask.pipe is PipeSocket))
				{
					UnityEngine.Object.Destroy(this.onoffColliders[0].gameObject);
					this.onoffColliders = null;
					break;
				}
			}
		}
		base.Invoke("OnFinishedPlacementLate", 0.1f);
	}

	private void OnFinishedPlacementLate()
	{
		if (this.HasPipeConnections)
		{
			bool flag = false;
			foreach (Block_PipeBitmask con in this.pipeBitmaskConnections)
			{
				// flag limits the mesh-change hook to the first connection with a non-socket pipe
				// and a tile. Each tile is still registered and refreshed, and on the host each
				// pipe is still reported as placed.
				if (!flag && con.pipe != null && !(con.pipe is PipeSocket) && con.bitmaskTile != null)
				{
					flag = true;
					this.meshChangeHandler = new Action(delegate
					{
						this.OnBitmaskTileChange(con.bitmaskTile);
					});
					con.bitmaskTile.OnMeshChange += this.meshChangeHandler;
					if (Raft_Network.IsHost)
					{
						con.bitmaskTile.OnCompleteVisual += new Action(this.OnBitmaskTileCompleteVisual);
					}
				}
				if (con.bitmaskTile != null)
				{
					TileBitmaskManager.AddTile(con.bitmaskTile);
					con.bitmaskTile.Refresh(true);
				}
				if (Raft_Network.IsHost && con.pipe != null)
				{
					con.pipe.OnPipePlaced();
				}
			}
		}
	}

	public override bool IsStable()
	{
		if (this.hasPipeSocket)
		{
			return base.IsStable();
		}
		// For non-socket pipes, any unstable pipe group is destroyed here. The block itself is
		// still reported stable.
		if (this.hasBeenPlaced && this.HasPipeConnections)
		{
			foreach (Block_PipeBitmask block_PipeBitmask in this.pipeBitmaskConnections)
			{
				if (block_PipeBitmask.pipe != null && block_PipeBitmask.pipe.pipeGroup != null && !block_PipeBitmask.pipe.pipeGroup.IsStable())
				{
					block_PipeBitmask.pipe.pipeGroup.DestroyGroup();
				}
			}
		}
		return true;
	}

	public bool IsPipeStable()
	{
		int? value = null;
		if (null != ComponentManager<BlockCollisionConsolidator>.Value)
		{
			// The returned value identifies this temporary activation of the cell and its
			// neighbours. It is released after the check, so the stability test runs while those
			// cells are active.
			value = new int?(ComponentManager<BlockCollisionConsolidator>.Value.TempActivateCellAndNeighbours(base.transform.position));
		}
		if (this.stableComponent == null && this.currentPipeCollider != null)
		{
			this.stableComponent = this.currentPipeCollider.GetComponent<StableComponent>();
		}
		bool value2;
		if (null != this.stableComponent)
		{
			value2 = this.stableComponent.IsStable();
		}
		else
		{
			// With no StableComponent available, the pipe counts as unstable.
			value2 = false;
		}
		if (value != null)
		{
			ComponentManager<BlockCollisionConsolidator>.Value.RemoveTempActivate(value.Value);
		}
		return value2;
	}
}
