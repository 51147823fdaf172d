/*
 * A Vector3 that BinaryFormatter can save: the three components as plain floats.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializableVector3
{
	public float x;

	public float y;

	public float z;

	/// <summary>
	/// Each read builds a new Vector3. Setting it copies the three components, so later changes to
	/// the source vector are not seen.
	/// </summary>
	public Vector3 Value
	{
		get
		{
			return new Vector3(x, y, z);
		}
		set
		{
			x = value.x;
			y = value.y;
			z = value.z;
		}
	}

	public SerializableVector3()
	{
	}

	public SerializableVector3(Vector3 vector)
	{
		Value = vector;
	}

	/// <summary>
	/// A null instance throws here, since Value is read on it.
	/// </summary>
	public static implicit operator Vector3(SerializableVector3 vector)
	{
		return vector.Value;
	}

	public static implicit operator SerializableVector3(Vector3 vector)
	{
		return new SerializableVector3(vector);
	}
}
