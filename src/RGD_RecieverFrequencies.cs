/*
 * The randomized receiver frequencies of a world (RecieverFrequency.AllFrequencies), kept by the
 * landmark each one leads to, so a loaded world and joining players tune to the same numbers.
 */
using System;

[Serializable]
public class RGD_RecieverFrequencies
{
	public ChunkPointType[] chunkPointTypes;

	public int[][] numbers;

	// Callers pass 0; the value is not used.
	public RGD_RecieverFrequencies(int unused)
	{
		RecieverFrequency[] frequencies = RecieverFrequency.AllFrequencies;
		int count = frequencies != null ? frequencies.Length : 0;
		chunkPointTypes = new ChunkPointType[count];
		numbers = new int[count][];
		for (int i = 0; i < count; i++)
		{
			if (frequencies[i] != null)
			{
				chunkPointTypes[i] = frequencies[i].chunkPointType;
				numbers[i] = frequencies[i].numbers;
			}
		}
	}

	public void RestoreFrequencies()
	{
		if (RecieverFrequency.AllFrequencies == null)
		{
			RecieverFrequency.InitializeAllFrequencies();
		}
		for (int i = 0; i < numbers.Length; i++)
		{
			if (numbers[i] == null)
			{
				continue;
			}
			foreach (RecieverFrequency frequency in RecieverFrequency.AllFrequencies)
			{
				if (frequency != null && frequency.chunkPointType == chunkPointTypes[i])
				{
					frequency.numbers = (int[])numbers[i].Clone();
					break;
				}
			}
		}
	}
}
