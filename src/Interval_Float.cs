using System;
using UnityEngine;

/*
 * A range of floats set in the inspector: a random pick inside it, or the point a normalized
 * value (0..1) reaches.
 */
[Serializable]
public class Interval_Float
{
	public float minValue;
	public float maxValue;

	public Interval_Float()
	{
	}

	public Interval_Float(float value) : this(value, value)
	{
	}

	public Interval_Float(float minValue, float maxValue)
	{
		this.minValue = minValue;
		this.maxValue = maxValue;
	}

	public float GetRandomValue()
	{
		return UnityEngine.Random.Range(minValue, maxValue);
	}

	public float GetValueFromNormalized(float normalizedValue)
	{
		return Mathf.Lerp(minValue, maxValue, normalizedValue);
	}
}
