/*
 * Network message that carries a snapshot of chunk points as RGD_ChunkPoint records. Null entries
 * are dropped. An empty or missing input list leaves the array null rather than empty, so
 * receivers must check for null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Message_ChunkManager_ChunkPoints : Message_NetworkBehaviour_ID
{
	public RGD_ChunkPoint[] rgdChunkPoints;

	public Message_ChunkManager_ChunkPoints(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, List<ChunkPoint> chunkPoints) : base(type, behaviour, networkID_ObjectIndex)
	{
		List<RGD_ChunkPoint> rgdChunkPointList = new List<RGD_ChunkPoint>();
		if (chunkPoints.ContainsItems())
		{
			for (int i = 0; i < chunkPoints.Count; i++)
			{
				if (chunkPoints[i] != null)
				{
					rgdChunkPointList.Add(new RGD_ChunkPoint(chunkPoints[i]));
				}
			}
		}
		if (rgdChunkPointList.ContainsItems<RGD_ChunkPoint>())
		{
			this.rgdChunkPoints = rgdChunkPointList.ToArray();
		}
		else
		{
			this.rgdChunkPoints = null;
		}
	}
}
