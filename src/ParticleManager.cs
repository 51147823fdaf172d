using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    private static PoolManager poolManager;
    private void Start()
    {
        poolManager = ComponentManager<PoolManager>.Value;
    }

    /// <summary>
    /// Spawn the particle system from a pool in a specific position and activates.
    /// It is up to you to deactivate pooled systems
    /// </summary>
    public static GameObject PlaySystem(string poolName, Vector3 position, bool activateSystem = true)
    {
        GameObject pooledSystem = poolManager.GetObject(poolName, false, 0);
        if (pooledSystem != null)
        {
            pooledSystem.transform.position = position;
            if (activateSystem && !pooledSystem.activeSelf)
            {
                pooledSystem.SetActive(true);
            }
        }
        return pooledSystem;
    }

    /// <summary>
    /// Spawn the particle system from a pool in a specific position with a specific rotation and activates 
    /// It is up to you to deactivate pooled systems
    /// </summary>
    public static GameObject PlaySystem(string poolName, Vector3 position, Quaternion rotation, bool activateSystem = true)
    {
        GameObject pooledSystem = PlaySystem(poolName, position, false);
        if (pooledSystem != null)
        {
            pooledSystem.transform.rotation = rotation;
            if (activateSystem && !pooledSystem.activeSelf)
            {
                pooledSystem.SetActive(true);
            }
        }

        return pooledSystem;
    }

    /// <summary>
    /// Spawn the particle system from a pool in a specific position and parents it to a transform and activates. 
    /// It is up to you to deactivate pooled systems
    /// </summary>
    public static GameObject PlaySystem(string poolName, Vector3 position, Transform parent, bool activateSystem = true)
    {
        GameObject pooledSystem = PlaySystem(poolName, position, activateSystem);
        if (pooledSystem != null)
        {
            pooledSystem.transform.SetParent(parent);
        }

        return pooledSystem;
    }

    public static GameObject PlaySystem(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        return Instantiate(prefab, position, rotation, parent);
    }
}
