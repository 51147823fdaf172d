/*
 * Gives each of eight landmark types a random four-digit frequency, with each digit 0 to 9, kept
 * unique across the static AllFrequencies table. A frequency is valid when its landmark type is
 * unlocked in the notebook and its digits match some entry in the table.
 * DoubleCheckDuplicateFrequencies rebuilds the whole table if two entries share digits.
 */
using System;

public class RecieverFrequency
{
	public static void InitializeAllFrequencies()
	{
		// The array is assigned before the entries are built, so each constructor's
		// RandomizeFrequency compares against the entries already stored and yields digits
		// distinct from them.
		RecieverFrequency.AllFrequencies = new RecieverFrequency[8];
		RecieverFrequency.AllFrequencies[0] = new RecieverFrequency(ChunkPointType.Landmark_RadioTower, true);
		RecieverFrequency.AllFrequencies[1] = new RecieverFrequency(ChunkPointType.Landmark_Vasagatan, true);
		RecieverFrequency.AllFrequencies[2] = new RecieverFrequency(ChunkPointType.Landmark_Balboa, true);
		RecieverFrequency.AllFrequencies[3] = new RecieverFrequency(ChunkPointType.Landmark_CaravanIsland, true);
		RecieverFrequency.AllFrequencies[4] = new RecieverFrequency(ChunkPointType.Landmark_Tangaroa, true);
		RecieverFrequency.AllFrequencies[5] = new RecieverFrequency(ChunkPointType.Landmark_VarunaPoint, true);
		RecieverFrequency.AllFrequencies[6] = new RecieverFrequency(ChunkPointType.Landmark_Temperance, true);
		RecieverFrequency.AllFrequencies[7] = new RecieverFrequency(ChunkPointType.Landmark_Utopia, true);
	}

	public static void DoubleCheckDuplicateFrequencies()
	{
		if (RecieverFrequency.AllFrequencies != null)
		{
			bool flag = false;
			for (int i = 0; i < RecieverFrequency.AllFrequencies.Length; i++)
			{
				for (int j = 0; j < RecieverFrequency.AllFrequencies.Length; j++)
				{
					// Any equal pair sets the flag. Both loops then stop and the whole table is
					// rebuilt, which replaces every frequency, not just the duplicate.
					if (i != j && RecieverFrequency.AllFrequencies[i] != null && RecieverFrequency.AllFrequencies[j] != null && RecieverFrequency.AllFrequencies[i].Equals(RecieverFrequency.AllFrequencies[j]))
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					break;
				}
			}
			if (flag)
			{
				RecieverFrequency.InitializeAllFrequencies();
			}
		}
	}

	public RecieverFrequency(ChunkPointType chunkPointType, bool randomizeFrequency)
	{
		this.chunkPointType = chunkPointType;
		this.numbers = new int[4];
		if (randomizeFrequency)
		{
			this.RandomizeFrequency();
		}
	}

	public override bool Equals(object obj)
	{
		RecieverFrequency recieverFrequency = obj as RecieverFrequency;
		// Only the digits are compared and the landmark type is ignored, so frequencies for
		// different landmarks with the same digits are equal.
		if (recieverFrequency == null || recieverFrequency.numbers == null || this.numbers == null || recieverFrequency.numbers.Length != this.numbers.Length)
		{
			return false;
		}
		for (int i = 0; i < recieverFrequency.numbers.Length; i++)
		{
			if (this.numbers[i] != recieverFrequency.numbers[i])
			{
				return false;
			}
		}
		return true;
	}

	public override string ToString()
	{
		// For the digits {3,0,7,1} this yields "#3071".
		string text = "#";
		if (this.numbers != null)
		{
			for (int i = 0; i < this.numbers.Length; i++)
			{
				text += this.numbers[i].ToString();
			}
		}
		return text;
	}

	public bool IsValid()
	{
		if (ComponentManager<NoteBook>.Value == null || !NoteBook.unlockedChunkPointType.Contains(this.chunkPointType))
		{
			return false;
		}
		if (RecieverFrequency.AllFrequencies != null)
		{
			for (int i = 0; i < RecieverFrequency.AllFrequencies.Length; i++)
			{
				// Matching any table entry is enough; it need not be the entry for this
				// frequency's own landmark.
				if (RecieverFrequency.AllFrequencies[i] != null && RecieverFrequency.AllFrequencies[i].Equals(this))
				{
					return true;
				}
			}
		}
		return false;
	}

	public void RandomizeFrequency()
	{
		bool flag = true;
		// Draws four digits, out of 10,000 combinations, and retries until no stored entry
		// matches. When no table exists yet, the first draw is kept.
		while (flag)
		{
			for (int i = 0; i < this.numbers.Length; i++)
			{
				this.numbers[i] = UnityEngine.Random.Range(0, 10);
			}
			if (RecieverFrequency.AllFrequencies != null)
			{
				bool flag2 = false;
				for (int j = 0; j < RecieverFrequency.AllFrequencies.Length; j++)
				{
					if (RecieverFrequency.AllFrequencies[j] != null && this.Equals(RecieverFrequency.AllFrequencies[j]))
					{
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					return;
				}
			}
			else
			{
				return;
			}
		}
	}

	public static RecieverFrequency[] AllFrequencies;

	public ChunkPointType chunkPointType;

	public int[] numbers;
}
