/*
 * Spawn settings for one player-count range, with a fallback flag used by SO_ObjectSpawner.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectSpawnerAssetSettings
{
	public bool PlayerCountWithinRange(int playerCount)
	{
		// Both bounds are inclusive: a range of 2–4 accepts 2, 3 and 4.
		return playerCount <= this.playerCount.maxValue && playerCount >= this.playerCount.minValue;
	}

	[Space(50f)]
	public bool fallback;

	public Interval_Int playerCount;

	public Interval_Int spawnAmount;

	public Interval_Float spawnRateInterval = new Interval_Float(-1f, -1f);
}
