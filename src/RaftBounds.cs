/*
 * Tracks the blocks that can be walked on and derives a rectangle around them. The object's
 * position is the rectangle centre, its own axes give the directions, and width and length come
 * from the spread of block positions. Blocks enter through placement events or Initialize and
 * leave through RemovedWalkableBlocks. Each change recomputes the rectangle and raises events,
 * including OnBoundsUpdate for listeners that follow the raft's edges. Foundation blocks are also
 * counted, with a change event on each count assignment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaftBounds : MonoBehaviour
{
    public Action OnBoundsUpdate;
    public Action<Block, bool> OnAddWalkableBlock;
    public Action<List<Block>, bool> OnRemoveWalkableBlocks;
    public Action<int> OnFoundationCountChange;
    [SerializeField] public List<Block> walkableBlocks = new List<Block>();
    
    /// <summary>
    /// Edges sit half a width or half a length from the centre along this transform's axes; width
    /// 4.5 puts Left and Right 2.25 away. Corners combine an edge with half the length.
    /// </summary>
    public Vector3 Left => transform.position - RightDir * HalfWidth;
    public Vector3 Right => transform.position + RightDir * HalfWidth;

    public Vector3 Top => transform.position + ForwardDir * HalfLength;
    public Vector3 Bottom => transform.position - ForwardDir * HalfLength;
    
    public Vector3 TopLeft => Left + ForwardDir * HalfLength;
    public Vector3 TopRight => Right + ForwardDir * HalfLength;
    public Vector3 BottomLeft => Left - ForwardDir * HalfLength;
    public Vector3 BottomRight => Right - ForwardDir * HalfLength;

    public Vector3 ForwardDir => transform.forward;
    public Vector3 RightDir => transform.right;
    public Vector3 UpDir => transform.up;

    public Vector3 Center => transform.position;
    public float Width => width;
    public float Length => length;
    public float HalfWidth => Width / 2f;
    public float HalfLength => Length / 2f;

    private float width;
    private float length;
    private int foundationCount;
    
    public int WalkableBlocksCount => walkableBlocks.Count;
    public int FoundationCount
    {
        get => foundationCount;
        // Every assignment raises the event, even when the value does not change.
        set
        {
            foundationCount = value;
            OnFoundationCountChange?.Invoke(foundationCount);
        }
    }

    private void Awake()
    {
        ComponentManager<RaftBounds>.Value = this;
        BlockCreator.PlaceBlockCallStack += OnCreateBlock;
    }

    private void Start()
    {
        // If there is no gamemanager, this scene is some test scene. then do whatever
        if (!SingletonGeneric<GameManager>.Singleton)
        {
            // Without a GameManager, bounds are computed at once from whatever is already in
            // walkableBlocks.
            UpdateBounds();
        }
    }

    private void OnDestroy()
    {
        BlockCreator.PlaceBlockCallStack -= OnCreateBlock;
    }

    private void OnDrawGizmosSelected()
    {
        float sphereSize = 0.1f;
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(Center, sphereSize);
        Gizmos.color = new Color(1.0f, 0.4f, 0);

        Gizmos.DrawSphere(Left, sphereSize);
        Gizmos.DrawSphere(Right, sphereSize);
        Gizmos.DrawSphere(Top, sphereSize);
        Gizmos.DrawSphere(Bottom, sphereSize);
        
        Gizmos.DrawSphere(TopLeft, sphereSize);
        Gizmos.DrawSphere(TopRight, sphereSize);
        Gizmos.DrawSphere(BottomLeft, sphereSize);
        Gizmos.DrawSphere(BottomRight, sphereSize);
        
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(BottomLeft, TopLeft);
        Gizmos.DrawLine(TopLeft, TopRight);
        Gizmos.DrawLine(TopRight, BottomRight);
        Gizmos.DrawLine(BottomRight, BottomLeft);
    }

    public void Initialize()
    {        
        List<Block> placedBlocks = BlockCreator.GetPlacedBlocks();
        
        for (int i = 0; i < placedBlocks.Count; i++)
        {
            Block block = placedBlocks[i];

            if (!block)
                continue;
            
            if (block.IsWalkable())
            {
                // Bounds are not recomputed per block here; one UpdateBounds after the loop covers
                // them all.
                AddWalkableBlock(block, false, false);
            }
        }
        
        UpdateBounds();
    }

    public void ClearWalkableBlocks()
    {
        if (walkableBlocks != null)
        {
            walkableBlocks.Clear();
            FoundationCount = 0;
        }
    }

    public void AddWalkableBlock(Block block, bool replicating, bool updateBounds)
    {
        // Duplicates are ignored, so a block is counted and announced only once.
        if (!walkableBlocks.Contains(block))
        {
            walkableBlocks.Add(block);

            if (Block.IsBlockIndexFoundation(block.buildableItem.UniqueIndex))
                FoundationCount += 1;
            
            if (updateBounds)
                UpdateBounds();
            
            OnAddWalkableBlock?.Invoke(block, replicating);
        }
    }

    public void UpdateBounds()
    {
        // With no blocks, the previous size and position stay and no event fires.
        if (walkableBlocks.Count == 0)
            return;

        float minX = float.MaxValue;
        float minZ = float.MaxValue;
        float maxX = float.MinValue;
        float maxZ = float.MinValue;
        Transform raftTransform = null;

        for (int i = 0; i < walkableBlocks.Count; i++)
        {
            Block block = walkableBlocks[i];

            if (block == null)
            {
                if (Block.IsBlockIndexFoundation(block.buildableItem.UniqueIndex))
                    FoundationCount -= 1;

                // Destroyed entries are removed in place; stepping i back keeps the next entry
                // from being skipped.
                walkableBlocks.RemoveAt(i);
                i--;
                continue;
            }
               
            // Positions are read in the local space of the first live block's parent, and the
            // centre is converted back to world space through that same parent.
            if (raftTransform == null)
                raftTransform = block.transform.parent;

            Vector3 pos = block.transform.localPosition;

            if (pos.x < minX) minX = pos.x;
            if (pos.x > maxX) maxX = pos.x;
            if (pos.z < minZ) minZ = pos.z;
            if (pos.z > maxZ) maxZ = pos.z;
        }

        if (raftTransform == null)
            return;

        // block margin to either side
        width = Mathf.Abs(maxX - minX) + 1.5f;
        length = Mathf.Abs(maxZ - minZ) + 1.5f;

        // Local y is 0, so the bounds sit at the parent's base plane; only position is set here,
        // not rotation.
        Vector3 center = new Vector3((minX + maxX) / 2f, 0, (minZ + maxZ) / 2f);
        transform.position = raftTransform.TransformPoint(center);

        OnBoundsUpdate?.Invoke();
    }

    private bool BlockIndexCountsAsWeight(int index)
    {
        switch (index)
        {
            case 2:
            case 189:
            case 382:
            case 383:
            case 387:
                return true;
        }
        return false;
    }
    
    private void OnCreateBlock(Block block, Network_Player playerNetwork, bool replicating, int hotSlotIndex)
    {
        if (!block)
            return;

        if (block.IsWalkable())
        {
            AddWalkableBlock(block, replicating, true);
        }
    }

    // When lots of blocks are removed
    public void RemovedWalkableBlocks(List<Block> removedBlocks)
    {
        if (!removedBlocks.ContainsItems())
            return;

        bool removedAnyBlocks = false;

        float start = Time.realtimeSinceStartup;

        List<Block> removedBlocksList = new List<Block>();

        for (int i = 0; i < removedBlocks.Count; i++)
        {
            Block block = removedBlocks[i];
            // Blocks that are not tracked are skipped, so only tracked ones reduce the count or
            // reach the event.
            if (walkableBlocks.Contains(block))
            {
                removedBlocksList.Add(block);
                walkableBlocks.Remove(block);
                removedAnyBlocks = true;

                if (Block.IsBlockIndexFoundation(block.buildableItem.UniqueIndex))
                    FoundationCount -= 1;
            }
        }

        // One recompute covers the whole batch, and listeners receive the removed blocks with
        // replicating set to false.
        if (removedAnyBlocks)
        {
            UpdateBounds();
            OnRemoveWalkableBlocks?.Invoke(removedBlocksList, false);
        }
    }
}
