using System.Collections.Generic;

/*
 * Picks distinct random numbers from a range, e.g. which spawners of a collection spawn.
 */
public static class ArrayRandomizer
{
	/// <summary>
	/// count different numbers from min (inclusive) to max (exclusive); fewer if the range is smaller.
	/// </summary>
	public static List<int> GenerateRandom(int count, int min, int max)
	{
		List<int> candidates = new List<int>();
		for (int i = min; i < max; i++)
		{
			candidates.Add(i);
		}
		List<int> result = new List<int>();
		while (result.Count < count && candidates.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, candidates.Count);
			result.Add(candidates[index]);
			candidates.RemoveAt(index);
		}
		return result;
	}
}
