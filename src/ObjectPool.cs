/*
 * Keeps a list of prefab instances parented under the pool manager and hands out inactive ones for
 * reuse. Initialize must run first to create initialPoolSize inactive copies, and it only logs an
 * error if no prefab is set. GetObject takes the first inactive instance and resets its scale to
 * the prefab's. If none is free, it creates a new one when growth is allowed. An object counts as
 * back in the pool simply by being deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPool
{
	public string name;

	private List<GameObject> pool = new List<GameObject>();

	public List<GameObject> Objects
	{
		get
		{
			return pool;
		}
	}

	public GameObject ObjectPrefab
	{
		get
		{
			return objectPrefab;
		}
	}

	[SerializeField]
	public int poolDuplicateIndex;

	[SerializeField]
	private GameObject objectPrefab;

	[SerializeField]
	private int initialPoolSize = 50;

	[SerializeField]
	private bool canGrow = true;

	public void Initialize()
	{
		if (objectPrefab == null)
		{
			Debug.LogError("Could not instantiate pool prefab, prefab was null. Regarding: " + name);
			return;
		}
		for (int i = 0; i < initialPoolSize; i++)
		{
			AddObjectToPool();
		}
	}

	public GameObject GetObject(bool returnObjectActive)
	{
		for (int i = 0; i < pool.Count; i++)
		{
			GameObject gameObject = pool[i];
			if (gameObject == null)
			{
				// Destroyed instances are dropped, and the index steps back so the entry that
				// moves into this slot is not skipped.
				pool.RemoveAt(i);
				i--;
				continue;
			}
			if (!gameObject.activeSelf)
			{
				if (returnObjectActive)
				{
					gameObject.SetActive(true);
				}
				if (gameObject.transform.localScale != objectPrefab.transform.localScale)
				{
					gameObject.transform.localScale = objectPrefab.transform.localScale;
				}
				return gameObject;
			}
		}
		if (canGrow)
		{
			GameObject gameObject2 = AddObjectToPool();
			if (returnObjectActive)
			{
				gameObject2.SetActive(true);
			}
			return gameObject2;
		}
		// Reached only when every instance is active and canGrow is false.
		return null;
	}

	private GameObject AddObjectToPool()
	{
		GameObject gameObject = Object.Instantiate(objectPrefab, Vector3.zero, Quaternion.identity);
		pool.Add(gameObject);
		gameObject.transform.SetParent(PoolManager.Transform);
		gameObject.SetActive(false);
		return gameObject;
	}
}
