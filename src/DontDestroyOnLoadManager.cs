using System.Collections.Generic;
using UnityEngine;

/*
 * Keeps the persistent managers (network, settings, saving, sound, asset bundles) alive across scene
 * loads and remembers them, so that Helper.BroadCastToScene also reaches them.
 */
public static class DontDestroyOnLoadManager
{
	private static readonly List<GameObject> objects = new List<GameObject>();

	public static List<GameObject> Objects
	{
		get
		{
			objects.RemoveAll(obj => obj == null);
			return objects;
		}
	}

	public static void AddGameObject(GameObject obj)
	{
		if (obj == null || objects.Contains(obj))
		{
			return;
		}
		Object.DontDestroyOnLoad(obj);
		objects.Add(obj);
	}
}
