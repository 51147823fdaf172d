/*
 * Tile mesh set looked up by bitmask value. OnValidate keeps each entry's bitmaskIndex equal to
 * its array position, so a bitmask value is used directly as an index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TileBitmask", menuName = "Raft/Miscellaneous/TileBitmask")]
public class SO_TileBitmask : ScriptableObject
{
	private void OnValidate()
	{
		for (int i = 0; i < this.bitmaskMeshes.Length; i++)
		{
			// Rewrites the indexes whenever entries are reordered, added or removed.
			this.bitmaskMeshes[i].bitmaskIndex = i;
		}
	}

	public TileBitmaskConnection GetBitmaskConnectionFromBitmaskValue(int bitmaskValue)
	{
		// Values out of range, negatives included, return null: 16 entries accept 0 to 15.
		if (bitmaskValue >= 0 && bitmaskValue < this.bitmaskMeshes.Length)
		{
			return this.bitmaskMeshes[bitmaskValue];
		}
		return null;
	}

	public TileBitmaskType bitmaskType;

	public TileBitmaskConnection[] bitmaskMeshes;
}
