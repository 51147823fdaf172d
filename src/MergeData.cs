/*
 * Serializable containers for grouping blocks into lines and merged regions. A MergeData holds
 * LineData entries, and each LineData lists its BlockData with start and last blocks, plus
 * optional colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BlockData
{
    public Vector3 pos = Vector3.zero;

    public bool isMerged;
    public bool isInLine;
}

[Serializable]
public class MergeData
{
    public MergeData(int p_averageLength)
    {
        mergedLines = new List<LineData>();
        averageLenght = p_averageLength;
    }
   
    
    public BoxCollider mergeCollider;

    public int averageLenght;
    public List<LineData> mergedLines;

    private Vector2 dimensions = Vector2.zero;

    public Vector2 GetDimensions()
    {
        return dimensions;
    }
}

[Serializable]
public class LineData
{
    public LineData(Vector2 p_dir)
    {
        blocksInLine = new List<BlockData>();

        // The Vector2 is widened to a Vector3 with z set to 0, so GetDirection returns (x, y, 0).
        dir = p_dir;

    }
    public BlockData startBlock;
    public BlockData lastBlock;

    Vector3 dir = Vector3.zero;

    public BoxCollider lineCollider;

    public List<BlockData> blocksInLine;

    public Vector3 GetDirection()
    {
        return dir;
    }


}
