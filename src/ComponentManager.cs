/*
 * Holds one static instance per type T, set and read through Value.
 */
using System.Runtime.CompilerServices;
using Steamworks;
using UnityEngine;

public class ComponentManager<T> : MonoBehaviour
{
	static T component;

	public static T Value
	{
		get { return component; }
		set { component = value; }
	}
}
