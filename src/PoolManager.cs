/*
 * Holds named object pools and hands out reusable GameObjects from them. Awake registers this
 * instance, stores its transform statically and initializes every pool. Objects are requested by
 * pool name plus a duplicate index, so several pools may share one name. A returned object is
 * parented back under the manager and deactivated.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;

public class PoolManager : MonoBehaviour
{
    public List<ObjectPool> objectPools = new List<ObjectPool>();
    public static Transform Transform;

    void Awake()
    {
        // Other code reaches the instance through ComponentManager, and the static Transform lets
        // the static ReturnObject work without one.
        ComponentManager<PoolManager>.Value = this;
        Transform = transform;

        foreach (ObjectPool pool in objectPools)
        {
            pool.Initialize();
        }
    }

    public GameObject GetObject(string poolName, bool returnObjectActive = true, int poolDuplicateIndex = 0)
    {
        for (int i = 0; i < objectPools.Count; i++)
        {
            ObjectPool pool = objectPools[i];
            // Both the name and the duplicate index must match, and the first match wins; with the
            // default index 0, only the pool holding index 0 for that name is used.
            if (pool.name == poolName && pool.poolDuplicateIndex == poolDuplicateIndex)
            {
                return pool.GetObject(returnObjectActive);
            }
        }
        Debug.Log("Tried to access pool with name [" + poolName + "] from pool manager but there was no pool with that name");
        return null;
    }

    public List<ObjectPool> GetPoolsByName(string poolName)
    {
        // Stays null until a match is found, so a name with no pools gives null rather than an
        // empty list.
        List<ObjectPool> returnPools = null;

        foreach (ObjectPool pool in objectPools)
        {
            if (pool.name == poolName)
            {
                if(returnPools == null)
                {
                    returnPools = new List<ObjectPool>();
                }

                returnPools.Add(pool);
            }
        }

        return returnPools;
    }

    public ObjectPool GetPoolByName(string poolName)
    {
        foreach (ObjectPool pool in objectPools)
        {
            // The duplicate index is ignored here, so when several pools share a name the first in
            // the list is returned.
            if (pool.name == poolName)
            {
                return pool;
            }
        }

        return null;
    }



    public static void ReturnObject(GameObject obj)
    {
        // Returns are skipped while the game quits, since the manager's transform may already be
        // going away.
        if (GameManager.IsQuittingGame)
        {
            return;
        }

        if (Transform == null || Transform.gameObject == null)
        {
            Debug.Log("Can't return object, Poolmanager is null");
            return;
        }

        // Here the object is only parented back and deactivated; no pool list is changed.
        if (obj.transform.parent != Transform)
        {
            obj.transform.SetParent(Transform);
        }
        obj.SetActive(false);
    }

    public int GetDuplicatePoolCount(string poolName)
    {
        int count = 0;

        for (int i = 0; i < objectPools.Count; i++)
        {
            if(objectPools[i].name == poolName)
            {
                count++;
            }
        }

        return count;
    }
}
