using System;

/*
 * A range of whole numbers set in the inspector; both ends belong to it.
 */
[Serializable]
public class Interval_Int
{
	public int minValue;
	public int maxValue;

	public int GetRandomValue()
	{
		return UnityEngine.Random.Range(minValue, maxValue + 1);
	}

	public bool IsInsideOfIntervalInclusive(int value)
	{
		return value >= minValue && value <= maxValue;
	}
}
