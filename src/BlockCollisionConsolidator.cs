/*
 * Replaces the many per-block box colliders with one merged MeshCollider and keeps the real
 * colliders enabled only where they are needed. Blocks are sorted into a grid of 8-unit cells.
 * AddBlock and RemoveBlock edit a shared vertex and index list, and set isDirty. Update then
 * rebuilds the mesh and bakes it on a worker thread. When the bake finishes, Update assigns the
 * mesh and disables the block colliders it now covers. Colliders stay enabled in the 27 cells
 * around the camera and around any cell raised through TempActivateCellAndNeighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;
using System.Threading;
using UnityEngine.Rendering;

public class BlockCollisionConsolidator : MonoBehaviour
{
    /// <summary>
    /// Number of cells along X and Z. Multiplied by CellSize, this spans 4000 units.
    /// </summary>
    private const float SizeXZ = 500;
    /// <summary>
    /// Number of cells along Y, which is 200. The Z stride in CubeIndices depends on this: 500 *
    /// 200 = 100000.
    /// </summary>
    private const float SizeY = 500*0.4f;
    private const float MinY = -1;
    private const float CellSize = 8;

    private static readonly Vector3 SpaceSize = new Vector3(SizeXZ, SizeY, SizeXZ);
    /// <summary>
    /// Centres the grid on X and Z and starts it one unit below the local origin, so local (0,0,0)
    /// becomes (2000,1,2000) before the cell index is worked out.
    /// </summary>
    private static readonly Vector3 SpaceOffset = new Vector3(-SizeXZ * CellSize / 2, MinY, -SizeXZ * CellSize / 2);
    private static readonly Vector3 SpaceABS = SpaceSize * CellSize;

    /// <summary>
    /// Half of CellSize. The gizmo code adds it to a cell's corner to get the cell's centre.
    /// </summary>
    private static readonly Vector3 HalfCell = new Vector3(4, 4, 4);
    /// <summary>
    /// Blocks grouped by cell index. Only blocks inside the grid bounds are stored here. Destroyed
    /// entries are pruned lazily when a cell is visited.
    /// </summary>
    private Dictionary<int, List<Block>> blockMap = new Dictionary<int, List<Block>>();

    /// <summary>
    /// Blocks added since the last rebuild, whose boxes are not yet in vertices and indices.
    /// </summary>
    private Dictionary<Block,BoxCollider[]> queuedBlocks = new Dictionary<Block, BoxCollider[]>();
    /// <summary>
    /// blockToIndex and indexToBlock map each block to its slot in blockMeshList and back.
    /// RemoveBlock keeps the two maps consistent with each other.
    /// </summary>
    private Dictionary<Block, int> blockToIndex = new Dictionary<Block, int>();
    private Dictionary<int, Block> indexToBlock = new Dictionary<int, Block>();
    private List<SubMesh> blockMeshList = new List<SubMesh>();
    /// <summary>
    /// Geometry of the merged mesh. Each block owns a contiguous vertex range, recorded in its
    /// SubMesh.
    /// </summary>
    private List<Vector3> vertices = new List<Vector3>();
    private List<int> indices = new List<int>();
    /// <summary>
    /// Colliders whose boxes are in the mesh being baked. They accumulate across rebuilds until a
    /// bake is applied.
    /// </summary>
    List<BoxCollider> collidersToDeactivate = new List<BoxCollider>();

    private List<int> lastActiveBlocks = new List<int>();
    private List<int> newActiveBlocksCache = new List<int>();

    /// <summary>
    /// Reference count per cell. A cell whose count is above zero keeps its 3x3x3 neighbourhood of
    /// colliders enabled every frame.
    /// </summary>
    private Dictionary<int, int> tempActivatedCells = new Dictionary<int, int>();

    /// <summary>
    /// Colliders switched on only for the current frame. Update switches them off again at the
    /// start of the next frame.
    /// </summary>
    private List<BoxCollider> tempActivatedBlocks = new List<BoxCollider>();

    /// <summary>
    /// Shared across all temp cells in one frame, so overlapping neighbourhoods are processed once.
    /// </summary>
    private HashSet<int> duplicateFilterCashed = new HashSet<int>();

    private static int[] CubeIndices;

    private Mesh bakingCollisionMesh;
    private MeshCollider meshCollider;
    private Network_Player localPlayer;
    private int lastPlayerSpatialIndex;

    private bool drawAllCollidersState = true;

    /// <summary>
    /// Replaced meshes are kept here until their bake thread ends, so a mesh is never destroyed
    /// while it is still being baked.
    /// </summary>
    private Queue<(Thread thread,Mesh mesh)> discardedBakeThreads = new Queue<(Thread thread, Mesh mesh)>();

    public bool isDirty { get; set; }

    /// <summary>
    /// Builds the 27 index offsets of a cell's 3x3x3 neighbourhood, using index = x + 500*y +
    /// 100000*z.
    /// </summary>
    void Awake()
    {
        const int XIndexOffset = 1;
        const int YIndexOffset = 500;
        const int ZIndexOffset = 100000;

        CubeIndices = new int[27];
        // Entries 0 to 8 form the 3x3 square in the XY plane: 0, +1, -1, -500, +500, -501, +499,
        // -499 and +501.
        CubeIndices[0] = 0;
        CubeIndices[1] = XIndexOffset;
        CubeIndices[2] = -XIndexOffset;
        CubeIndices[3] = -YIndexOffset;
        CubeIndices[4] = YIndexOffset;
        CubeIndices[5] = CubeIndices[3] - XIndexOffset;
        CubeIndices[6] = CubeIndices[4] - XIndexOffset;
        CubeIndices[7] = CubeIndices[3] + XIndexOffset;
        CubeIndices[8] = CubeIndices[4] + XIndexOffset;
 
        // Copies that square into entries 9 to 17 and 18 to 26. The lambda below then shifts those
        // copies one slice back and one slice forward in Z.
        for (int i = 0; i < 9; i++)
        {
            CubeIndices[i+9] = CubeIndices[i];
            CubeIndices[i+18] = CubeIndices[i];
        }

        Action<int,int> duplicateColumnWithZOffset = (startIndex,zOffset) =>
        {
            for (int i = 0; i < 9; i++)
            {
                CubeIndices[startIndex+i] += zOffset*ZIndexOffset;
            }
        };

        duplicateColumnWithZOffset(9, -1);
        duplicateColumnWithZOffset(18, +1);
    }

    private void OnEnable()
    {
        // Registers this instance as the global one and picks up the local player, which
        // UpdateActiveCollision needs.
        ComponentManager<BlockCollisionConsolidator>.Value = this;
        localPlayer = ComponentManager<Network_Player>.Value;

        if (meshCollider == null)
        {
            meshCollider = gameObject.AddComponent<MeshCollider>();
        }

        // Blocks that were already placed are queued for the first mesh build.
        var blockList = BlockCreator.GetPlacedBlocks();
        for (int i = 0; i < blockList.Count; i++)
        {
            AddBlock(blockList[i]);
        }

        //enforce an update so the mesh is generated
        isDirty = true;
    }

    private void OnDisable()
    {
        // Switches every tracked collider back on, because the merged mesh is destroyed below and
        // would otherwise leave the blocks without collision.
        foreach (var kvp in blockMap)
        {
            for (var i = 0; i < kvp.Value.Count; i++)
            {
                for (int j = 0; j < kvp.Value[i].blockColliders.Length; j++)
                {
                    if (kvp.Value[i].blockColliders[j] != null)
                    {
                        kvp.Value[i].blockColliders[j].enabled = true;
                    }
                }
            }
        }

        if (meshCollider != null)
        {
            GameObject.Destroy(meshCollider.sharedMesh);
            meshCollider.sharedMesh = null;
        }

        // Clears all tracking state, so a later OnEnable rebuilds everything from
        // BlockCreator.GetPlacedBlocks.
        blockMap.Clear();
        queuedBlocks.Clear();
        blockToIndex.Clear();
        indexToBlock.Clear();
        blockMeshList.Clear();
        vertices.Clear();
        indices.Clear();
        collidersToDeactivate.Clear();
        lastActiveBlocks.Clear();
        newActiveBlocksCache.Clear();
        tempActivatedCells.Clear();
        tempActivatedBlocks.Clear();


        ComponentManager<BlockCollisionConsolidator>.Value = null;
    }

    void Update ( ) 
    {
        
        try
        {
            // Turns off the colliders that last frame's temporary activation switched on. The loop
            // below switches them on again if their cell is still active.
            for (int i = 0; i < tempActivatedBlocks.Count; i++)
            {
                if (tempActivatedBlocks[i] != null)
                {
                    tempActivatedBlocks[i].enabled = false;    
                }
            }
            tempActivatedBlocks.Clear();

            // Runs after that reset, so colliders near the camera are not left disabled by it.
            UpdateActiveCollision();
            duplicateFilterCashed.Clear();
            foreach (var tempActiveCell in tempActivatedCells)
            {
                if(tempActiveCell.Value> 0)
                    TempActivateCellAndNeighbours(tempActiveCell.Key, duplicateFilterCashed);
            }
        
            duplicateFilterCashed.Clear();

            //delete meshes once threads are done
            while (discardedBakeThreads.Count > 0 && !discardedBakeThreads.Peek().thread.IsAlive)
            {
                var dgm = discardedBakeThreads.Dequeue();
                if (dgm.mesh != null)
                {
                    GameObject.Destroy(dgm.mesh);
                }
            }

            if (isDirty)
            {
                //add all queued blocks
                //add them to the mesh vertices
                foreach (var keyValuePair in queuedBlocks)
                {
                    // All boxes of one block are appended in a row, which is what gives each block
                    // a contiguous vertex range.
                    int verticesStart = vertices.Count;
                    for (int i = 0; i < keyValuePair.Value.Length; i++)
                    {
                        CollisionConverting.ConstructMeshFromBox(vertices, indices, keyValuePair.Value[i], transform);

                        collidersToDeactivate.Add(keyValuePair.Value[i]);
                    }

                    // New blocks take the slots after the existing ones, so slot numbers stay
                    // dense from 0 to Count-1. RemoveBlock relies on this.
                    int index = blockMeshList.Count;

                    blockMeshList.Add(new SubMesh
                    {
                        verticesStart = verticesStart,
                        cubeCount = keyValuePair.Value.Length
                    });
                    blockToIndex.Add(keyValuePair.Key, index);
                    indexToBlock.Add(index, keyValuePair.Key);
                }

                queuedBlocks.Clear();

                // The running bake works on the old mesh, so that mesh is parked rather than
                // destroyed.
                if (bakeThread != null && bakeThread.IsAlive)
                {
                    discardedBakeThreads.Enqueue((bakeThread,bakingCollisionMesh));
                }
                bakingCollisionMesh = new Mesh();
                // 32-bit indices are needed because each cube adds 8 vertices, so more than 8191
                // cubes would exceed the 16-bit limit of 65535.
                bakingCollisionMesh.indexFormat = IndexFormat.UInt32;
                bakingCollisionMesh.SetVertices(vertices);
                bakingCollisionMesh.SetTriangles(indices, 0);
                bakingCollisionMesh.RecalculateBounds();

                // The worker thread is given only the mesh instance ID. Physics.BakeMesh
                // precomputes the collision data, so assigning the mesh on the main thread later
                // is cheap.
                bakerObject = new MeshBaker
                {
                    meshID = bakingCollisionMesh.GetInstanceID(),
                };

                ThreadStart threadStart = bakerObject.BakeCollisionMesh;
                bakeThread = new Thread(threadStart);


                bakeThread.Start();

                isDirty = false;
            }


            // Runs once per finished bake, because bakingCollisionMesh is set to null after the
            // mesh is assigned.
            if (bakeThread!= null && !bakeThread.IsAlive && bakingCollisionMesh != null)
            {
                if (bakerObject.failed)
                {
                    Debug.LogError("BlockCollisionConsolidator thread failed, disableing until next restart");
                    // Disabling the component invokes OnDisable, which re-enables every block
                    // collider.
                    this.enabled = false;
                    isDirty = false;
                    return;
                }

                if (this.meshCollider.sharedMesh != null)
                {
                    GameObject.Destroy(this.meshCollider.sharedMesh);
                }
                this.meshCollider.sharedMesh = bakingCollisionMesh;

                bakingCollisionMesh = null;

                for (int i = 0; i < collidersToDeactivate.Count; i++)
                {
                    if (collidersToDeactivate[i] != null)
                    {
                        // Finds the collider's cell from its own transform, not from the block
                        // position, and then checks whether that cell lies in the camera's
                        // neighbourhood.
                        Vector3 blockPos = transform.InverseTransformPoint(collidersToDeactivate[i].transform.position);
                        var (_,blockCell)=GetCellIndex(blockPos);
                        bool skip = false;
                        for (int j = 0; j < CubeIndices.Length; j++)
                        {
                            if (blockCell == lastPlayerSpatialIndex+CubeIndices[j])
                            {
                                skip = true;
                                break;
                            }
                        }
                        
                        //check temp activated cells
                        foreach (var tempActivatedCell in tempActivatedCells)
                        {
                            if (tempActivatedCell.Value <= 0)
                            {
                                continue; //skip if activation is 0
                            }

                            for (int j = 0; j < CubeIndices.Length; j++)
                            {
                                var currIndex = tempActivatedCell.Key+CubeIndices[j];
                                if (blockCell == currIndex)
                                {
                                    skip = true;
                                    break;
                                }
                            }

                            if (skip)
                            {
                                break;
                            }
                        }
                        

                        // A collider stays enabled only inside an active neighbourhood. Everywhere
                        // else the merged mesh provides its collision.
                        collidersToDeactivate[i].enabled = skip;
                    }
                }
                collidersToDeactivate.Clear();
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"BlockCollisionConsolidator failed, disableing until next restart: {e}");
            this.enabled = false;
            isDirty = false;
            return;
        }

    }


    /// <summary>
    /// Blocks outside the grid are ignored entirely, so they keep whatever collider state they
    /// already have.
    /// </summary>
    public void AddBlock(Block block)
    {
        if (blockToIndex.ContainsKey(block))
        {
            Debug.LogError($"ContainsKey {block}",block);
        }

        

        Vector3 worldPos = transform.InverseTransformPoint(block.transform.position);
        var (withinBounds, indexPosition) = GetCellIndex(worldPos);

        if (!withinBounds)
        {
            return;
        }

        // The block's colliders are not touched here. They are disabled only after the next bake
        // has been applied.
        queuedBlocks.Add(block,block.blockColliders);

        List<Block> listAtIndex;
        if (!blockMap.TryGetValue(indexPosition, out listAtIndex))
        {
            listAtIndex = new List<Block>();
            blockMap.Add(indexPosition,listAtIndex);
        }
        listAtIndex.Add(block);

        isDirty = true;
    }

    /// <summary>
    /// For a block that was queued but never meshed, removal only drops it from the queue. For a
    /// meshed block, its vertices are cut out and its slot is filled by the last slot, the usual
    /// swap-and-remove.
    /// </summary>
    public void RemoveBlock(Block removingBlock)
    {
        Vector3 worldPos = transform.InverseTransformPoint(removingBlock.transform.position);
        var (withinBounds, indexPosition) = GetCellIndex(worldPos);

        List<Block> listAtIndex;
        if (blockMap.TryGetValue(indexPosition, out listAtIndex))
        {
            listAtIndex.Remove(removingBlock);
        }

        if (!blockToIndex.ContainsKey(removingBlock))
        {
            queuedBlocks.Remove(removingBlock);
            return;
        }

        // Example: A (start 0, 2 cubes), B (start 16, 1 cube), C (start 24, 3 cubes). Removing B
        // deletes vertices 16 to 23, moves C's start to 16, copies C into slot 1, points C's maps
        // at 1, and drops slot 2.
        var lastIndex = blockMeshList.Count - 1;
        var removingIndex = blockToIndex[removingBlock];
        var blockSubMesh = blockMeshList[removingIndex];
        int removedVertexCount = blockSubMesh.cubeCount * 8;
        int removedIndexCount = blockSubMesh.cubeCount * CollisionConverting.CUBE_INDECIS.Length;
        //remove the vertices of the removing sub mesh, 8 vertices == 1 cube
        vertices.RemoveRange(blockSubMesh.verticesStart, removedVertexCount);
        //every cube uses the same index pattern, so the trailing indices are removed
        indices.RemoveRange(indices.Count - removedIndexCount, removedIndexCount);

        //shift the sub meshes stored behind the removed one
        for (int i = 0; i < blockMeshList.Count; i++)
        {
            if (blockMeshList[i].verticesStart > blockSubMesh.verticesStart)
            {
                var subMesh = blockMeshList[i];
                subMesh.verticesStart -= removedVertexCount;
                blockMeshList[i] = subMesh;
            }
        }
        blockMeshList[removingIndex] = blockMeshList[lastIndex];

        // If the removed block held the last slot, it is its own replacement, and both map entries
        // are simply removed.
        var blockRelatedToLastIndex = indexToBlock[lastIndex];

        if(removingBlock != blockRelatedToLastIndex)
        {                
            blockToIndex[blockRelatedToLastIndex] = blockToIndex[removingBlock];
            indexToBlock[blockToIndex[blockRelatedToLastIndex]] = blockRelatedToLastIndex;
        }

        blockToIndex.Remove(removingBlock);
        indexToBlock.Remove(lastIndex);

        blockMeshList.RemoveAt(lastIndex);

        isDirty = true;
    }

    /// <summary>
    /// Raises the activation count of the cell containing the given world position. It then calls
    /// Update at once, so the neighbourhood's colliders are enabled immediately. Pass the returned
    /// index to RemoveTempActivate to undo it.
    /// </summary>
    public int TempActivateCellAndNeighbours(Vector3 cellPosition)
    {
        Vector3 worldPos = transform.InverseTransformPoint(cellPosition);
        var (withinBounds, indexPosition) = GetCellIndex(worldPos);

        if (!tempActivatedCells.ContainsKey(indexPosition))
        {
            tempActivatedCells.Add(indexPosition,0);
        }

        tempActivatedCells[indexPosition]++;
        
        Update();

        return indexPosition;
    }

    /// <summary>
    /// Counts are clamped at zero and entries are kept. A cell index that was never activated
    /// throws, because the dictionary indexer is used.
    /// </summary>
    public void RemoveTempActivate(int cellIndex)
    {
        tempActivatedCells[cellIndex] = Mathf.Max(tempActivatedCells[cellIndex] - 1, 0) ;
    }

    private void OnDrawGizmos()
    {
        if (!localPlayer)
        {
            return;
        }
        // Enabled colliders are drawn green and disabled ones red. The context-menu toggle
        // switches to drawing the camera's current cell instead.
        if (drawAllCollidersState)
        {
            Gizmos.color = Color.green;
            foreach (var kvp in blockMap)
            {
                for (var i = 0; i < kvp.Value.Count; i++)
                {
                    if (kvp.Value[i] == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < kvp.Value[i].blockColliders.Length; j++)
                    {
                        if (kvp.Value[i].blockColliders[j] == null)
                        {
                            continue;
                        }
                        if (kvp.Value[i].blockColliders[j].enabled)
                        {
                            Gizmos.DrawSphere(kvp.Value[i].blockColliders[j].transform.position, 0.1f);
                        }
                    }
                }
            }

            Gizmos.color = Color.red;
            foreach (var kvp in blockMap)
            {
                for (var i = 0; i < kvp.Value.Count; i++)
                {
                    if (kvp.Value[i] == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < kvp.Value[i].blockColliders.Length; j++)
                    {
                        if (kvp.Value[i].blockColliders[j] == null)
                        {
                            continue;
                        }
                        if (!kvp.Value[i].blockColliders[j].enabled)
                        {
                            Gizmos.DrawSphere(kvp.Value[i].blockColliders[j].transform.position, 0.1f);
                        }
                    }
                }
            }
        }
        else
        {
            Vector3 worldPos = transform.InverseTransformPoint(localPlayer.CameraTransform.position);
            var (withinBounds, indexPosition) = GetCellIndex(worldPos);

            if (withinBounds)
            {
                Gizmos.color = Color.magenta;
                Vector3 cellCenter = GetCellPosition(indexPosition);
                cellCenter = transform.TransformPoint(cellCenter);

                // GetCellPosition returns the cell's lower corner, so HalfCell is added to draw
                // the cube at the cell's centre.
                Gizmos.DrawWireCube(cellCenter + HalfCell, new Vector3(CellSize, CellSize, CellSize));
            }
        }
    }

    private MeshBaker bakerObject;
    private Thread bakeThread;

    /// <summary>
    /// Runs on a worker thread. An exception there only sets failed, which Update reads on the main
    /// thread once the thread has ended.
    /// </summary>
    class MeshBaker
    {
        public int meshID;
        public bool failed;

        public void BakeCollisionMesh()
        {
            try
            {
                Physics.BakeMesh(meshID, false);
            }
            catch (Exception)
            {
                failed = true;
            }
        }
    }

    [ContextMenu("Draw All Colliders State")]
    private void DrawAllCollidersState()
    {
        drawAllCollidersState = !drawAllCollidersState;
    }

    #region data strucutre functions

    /// <summary>
    /// Computes a flat index x + sizeX*(y + sizeY*z) from the floored cell coordinates. Example:
    /// local (0,0,0) becomes (2000,1,2000), giving cells (250,0,250) and index 250 + 0 + 25000000 =
    /// 25000250.
    /// </summary>
    public static (bool IsInsideSpace, int CellIndex) PositionToCellIndex(Vector3 position, Vector3 spaceSize , Vector3 absSpaceSize,
        float cellSize, Vector3 globalOffset)
    {
        position -= globalOffset;
        //check if outside of space
        bool insideSpace = true;
        // Positions outside the grid still get an index, but the returned flag marks them as
        // outside.
        if (position.x < 0 || position.y < 0 || position.z < 0)
        {
            insideSpace = false;
        }

        if (position.x > absSpaceSize.x || position.y > absSpaceSize.y || position.z > absSpaceSize.z)
        {
            insideSpace = false;
        }

        int indexZ = (int)(Mathf.Floor(position.z / cellSize) * (spaceSize.x * spaceSize.y));
        int indexY = (int) (Mathf.Floor(position.y / cellSize) * (spaceSize.x));
        int index = (int)(Mathf.Floor(position.x / cellSize)+ indexZ + indexY);
        
        return (insideSpace, index);
    }

    /// <summary>
    /// Inverse of PositionToCellIndex that returns the cell's lower corner. Example: 25000250 /
    /// 100000 gives z = 250 by integer division, the remaining 250 gives y = 0 and x = 250, and the
    /// result is (250,0,250)*8 + offset = (0,-1,0).
    /// </summary>
    public static Vector3 CellIndexToPosition(int index, Vector3 spaceSize, float cellSize ,Vector3 globalOffset)
    {
        int numberOfXPerY = (int)(spaceSize.x * spaceSize.y);

        float cellZ = Mathf.Floor(index / numberOfXPerY);
        float cellZNumber = cellZ * numberOfXPerY;

        float cellY = Mathf.Floor((index - cellZNumber) / spaceSize.x);
        float cellYNumber = cellY * spaceSize.x;

        Vector3 posInCells = new Vector3(Mathf.Floor((index - (cellZNumber + cellYNumber)) % spaceSize.x), cellY, cellZ);
        return posInCells*cellSize + globalOffset;
    }

    private (bool IsInsideSpace,int CellIndex) GetCellIndex(Vector3 position)
    {
        return PositionToCellIndex(position, SpaceSize, SpaceABS, CellSize, SpaceOffset);
    }

    private Vector3 GetCellPosition(int index)
    {
        return CellIndexToPosition(index, SpaceSize, CellSize,SpaceOffset);
    }
    #endregion


    /// <summary>
    /// Enables every collider in the 27 cells around cellIndex. Colliders that were off are
    /// recorded in tempActivatedBlocks so the next Update can switch them off again.
    /// </summary>
    private void TempActivateCellAndNeighbours(int cellIndex, HashSet<int> duplicateFilter)
    {
        for (int i = 0; i < CubeIndices.Length; i++)
        {
            var currentIndex = cellIndex + CubeIndices[i];
            if (!duplicateFilter.Add(currentIndex))
            {
                continue; //skip if we already tried this index
            }

            List<Block> listAtIndex;
            if (!blockMap.TryGetValue(currentIndex, out listAtIndex))
            {
                continue;//list at index does not exist
            }
            
            // Iterates backwards so that removing destroyed blocks does not skip the next entry.
            for (int j = listAtIndex.Count - 1; j >= 0; j--)
            {
                if (listAtIndex[j] == null)
                {
                    listAtIndex.RemoveAt(j);
                    continue;
                }
                
                for (int k = 0; k < listAtIndex[j].blockColliders.Length; k++)
                {
                    if (!listAtIndex[j].blockColliders[k].enabled)
                    {
                        tempActivatedBlocks.Add(listAtIndex[j].blockColliders[k]);
                    }
                    listAtIndex[j].blockColliders[k].enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Compares the camera's cell with the one from the last call. Cells that leave the 27-cell
    /// neighbourhood have their colliders disabled, and cells that join it have theirs enabled.
    /// Cells in both neighbourhoods are left alone. If the player is not yet known, this call only
    /// fetches it.
    /// </summary>
    private void UpdateActiveCollision()
    {
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
            return;
        }

        Vector3 worldPos = transform.InverseTransformPoint(localPlayer.CameraTransform.position);
        var (_, indexPosition) = GetCellIndex(worldPos);

        if (indexPosition != lastPlayerSpatialIndex)
        {
            for (int i = 0; i < CubeIndices.Length; i++)
            {
                // Both lists are rebuilt on every cell change and cleared at the end, so they work
                // only as scratch space.
                lastActiveBlocks.Add(lastPlayerSpatialIndex + CubeIndices[i]);
            }

            for (int i = 0; i < CubeIndices.Length; i++)
            {
                newActiveBlocksCache.Add(indexPosition + CubeIndices[i]);
            }

            for (int i = 0; i < lastActiveBlocks.Count; i++)
            {
                List<Block> listAtIndex;

                if (!newActiveBlocksCache.Contains(lastActiveBlocks[i]) && blockMap.TryGetValue(lastActiveBlocks[i], out listAtIndex))
                {
                    SetBlocksActive(listAtIndex, false);
                }
            }

            for (int i = 0; i < newActiveBlocksCache.Count; i++)
            {
                List<Block> listAtIndex;
                if (!lastActiveBlocks.Contains(newActiveBlocksCache[i]) && blockMap.TryGetValue(newActiveBlocksCache[i], out listAtIndex))
                {
                    SetBlocksActive(listAtIndex, true);
                }
            }

            lastActiveBlocks.Clear();
            newActiveBlocksCache.Clear();

            lastPlayerSpatialIndex = indexPosition;

        }
    }
    /// <summary>
    /// Prunes destroyed blocks from the cell's list while switching colliders. The loop runs
    /// backwards so that removal does not skip any entry.
    /// </summary>
    private void SetBlocksActive(List<Block> blocks, bool active)
    {
        for (int j = blocks.Count - 1; j >= 0; j--)
        {
            if (blocks[j] == null)
            {
                blocks.RemoveAt(j);
                continue;
            }
            
            SetBlockActive(blocks[j], active);
        }
    }
    
    private void SetBlockActive(Block block,bool active)
    {
        for (int i = 0; i < block.blockColliders.Length; i++)
        {
            block.blockColliders[i].enabled = active;
        }
    }
    
    /// <summary>
    /// A block's slice of the merged mesh: its first vertex, and its cube count, where each cube
    /// has 8 vertices.
    /// </summary>
    private struct SubMesh
    {
        public int verticesStart;
        public int cubeCount;
    }
}
