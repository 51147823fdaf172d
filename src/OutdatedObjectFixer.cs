/*
 * Brings indexes from saves of older builds up to date while a world loads. This code base names no
 * block, spawner or pool index that was ever retired or renumbered, so every index is kept as it is:
 * blocks keep their item index and are not marked old, and no spawner or pool index is converted.
 */
public static class OutdatedObjectFixer
{
	// The item index to create for a saved block index; -1 would mean the item no longer exists.
	// oldObject is set when the block needs PerformObjectFixForCreatedBlock after it is made.
	public static int GetFixedObjectUniqueIndex(int blockIndex, ref bool oldObject)
	{
		oldObject = false;
		return blockIndex;
	}

	// Called for a saved block whose item no longer exists; with no retired items there is nothing to move.
	public static void PerformObjectFixForNonCreatedBlock(int blockIndex, RGD_Block rgdBlock)
	{
	}

	// Called for a block made from an old index; with no renumbered items there is nothing to adjust.
	public static void PerformObjectFixForCreatedBlock(int blockIndex, Block block)
	{
	}

	// True when a floating item of an old save was moved to another spawner (it then joins the chunk points).
	public static bool ConvertSpawnerAndSpawnableIndex(ref int spawnerIndex, ref uint spawnableIndex)
	{
		return false;
	}

	public static void ConvertLandmarkPoolIndexNumber(ref int poolDuplicateIndex, string assetBundleKey)
	{
	}
}
